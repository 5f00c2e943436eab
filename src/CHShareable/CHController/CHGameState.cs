/*
 * Game flow states from entering a room to playing again, numbered consecutively from zero.
 */
namespace CHController
{
	public enum CHGameState
	{
		EnterRoom = 0,
		WaitForPlayers,
		StartGame,

		WaitForPlayerInput,
		EvaluateGrid,

		PlayerWon,
		PlayerLost,
		EqualScore,

		DisplayResults,

		GameOver,
		WaitForNewGame,
		PlayAgain

	}
}
