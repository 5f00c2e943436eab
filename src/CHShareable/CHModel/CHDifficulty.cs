/// <summary>
/// Difficulty classification for singe payer mode
/// </summary>
namespace CHModel
{
	internal enum CHDifficulty
	{
		/// <summary>
		/// Starts at 1 (Easy 1, Medium 2, Hard 3), so default 0 is no member.
		/// </summary>
		Easy = 1,
		Medium,
		Hard
	}
}
