namespace Velnefen
{
	/// <summary>
	/// The vertical twin of SobelX.
	/// </summary>
	public sealed class SobelY : Correlation
	{
		/// <summary>
		/// SobelX turned a quarter: this kernel responds to top-to-bottom intensity change, with the
		/// centre column weighted twice.
		/// </summary>
		public SobelY() 
			: 
			base(
			new int [,] { {-1, -2, -1}, 
								{ 0,  0,  0}, 
								{ 1,  2,  1}})
		{
		}
	}
}
