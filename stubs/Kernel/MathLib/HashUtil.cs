// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	public static class HashUtil
	{
		/// <summary>Combines two hash codes into one; the order of the arguments matters.</summary>
		public static int MixCodes(int a, int b)
		{
			unchecked
			{
				return (a * 397) ^ b;
			}
		}
	}
}
