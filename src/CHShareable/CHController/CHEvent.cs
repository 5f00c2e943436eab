/// <summary>
/// Custom network references required by game
/// </summary>
namespace CHController
{
	public enum CHEvent : byte
	{
		/// <summary>
		/// Codes count up from 100 to GameOver at 106; inserting a member shifts later codes.
		/// </summary>
		StartGame = 100,

		PlayerTurnStarted,

		PlayerMadeSelection,

		PlayerTurnEnded,
        
        CloseTile,

		UpdatePlayerScore,

		GameOver,
	};
}
