/*
 * Shares one IGame through a public static field, which is null until SetGame assigns it.
 */
namespace WinSDK.Common
{
	public static class GlobalGame
	{
		public static IGame Instance;
		public static void SetGame(IGame game)
		{
			Instance = game;
		}
	}
}
