// Stand-in for the recognition of the game's screens, which needs the program's graphics from
// its hidden resource store: it recognises nothing.
using System.Drawing;

internal static class GameStateCheck
{
	internal static void DetectGameState(Bitmap frame)
	{
	}
}
