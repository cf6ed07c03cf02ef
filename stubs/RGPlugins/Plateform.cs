// Stand-in for the studio's plugin platform choice: the platforms the pricing tool keeps data for.

namespace RGPlugins
{
	public enum Plateform
	{
		Static,
		IOS,
		Android
	}
}
