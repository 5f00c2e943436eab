/*
 * Four game modes; the unnumbered members take values zero through three in order.
 */
namespace CHController
{
	public enum CHGameMode
	{
		SinglePlayer,

		Multiplayer,

		Private,

		TwoPlayers
	}
}
