/*
 * For positive mod the result is in 0..mod-1: PositiveModulo(-1, 5) gives (-1 + 5) % 5 = 4.
 */
namespace GalsaNia.Core.Util
{
	public static class MathUtil
	{
		public static int PositiveModulo(int x, int mod)
		{ 
			return (x % mod + mod) % mod;
		}
	}
}
