/*
 * Laplace filter: a 5×5 correlation kernel whose centre 24 offsets the 24 surrounding -1 weights,
 * so flat areas sum to zero.
 */
using System.Drawing.Imaging;

namespace Velnefen
{
	public sealed class Laplace : Correlation
	{
		public Laplace() : base(  new int [,] 
		{	{ -1,  -1,  -1,  -1,  -1},
			{ -1,  -1,  -1,  -1,  -1},
			{ -1,  -1,  24,  -1,  -1},
			{ -1,  -1,  -1,  -1,  -1},
			{ -1,  -1,  -1,  -1,  -1}}
		)
		{
		}

		public override string Name()
		{
			return "Laplace";
		}
	}
}
