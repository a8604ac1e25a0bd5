namespace Velnefen
{
	/// <summary>
	/// Summary description for SobelX.
	/// </summary>
	public sealed class SobelX : Correlation
	{
		/// <summary>
		/// This kernel responds to left-to-right intensity change, with the centre row weighted
		/// twice.
		/// </summary>
		public SobelX() 
			: 
			base(
			new int [,] { {-1, 0, 1}, 
								{-2, 0, 2}, 
								{-1, 0, 1}})
		{
		}
	}
}
