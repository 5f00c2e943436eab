/*
 * Stores per-player settings through Unity's PlayerPrefs as static properties, each tied to one
 * string key from the Keys region. Boolean flags are saved as the integers 1 or 0, and each getter
 * passes its own fallback for a key that was never written. GameDidFinish combines two of these
 * properties to keep the games-since-last-ad counter current.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// A container object for preferences of a player using Player Prefs
/// </summary>
namespace CHModel
{
	public sealed class CHPlayerPreferences
	{
		#region Keys
		private static string KeySound      = "sound";
		private static string KeyDisableAd  = "disablead";
		private static string KeyGamesSinceLastAd = "gamessincelastad";
		private static string KeyGameOver = "gameover";
		private static string KeyPlayerName = "playerName";
		private static string KeyDisplayLogin = "displaylogin";
		private static string KeyGuest = "guest";
		private static string KeyAvatar = "avatar";
		#endregion

		#region Constructor
		public CHPlayerPreferences() {}
		#endregion

		#region Properties

		/// <summary>
		/// Defaults to on when never set; any nonzero stored value reads as true.
		/// </summary>
		public static bool SoundEnabled
		{
			get 
			{ 
				return PlayerPrefs.GetInt (KeySound, 1) != 0;
			}
			set 
			{
				PlayerPrefs.SetInt (KeySound, (value ? 1 : 0));
			}
		}

		public static bool AdsDisabled {
			get 
			{ 
				return PlayerPrefs.GetInt (KeyDisableAd, 0) != 0; 
			}
			set
			{
				PlayerPrefs.SetInt (KeyDisableAd, (value ? 1 : 0));
			}
		}

		public static int GamesPlayedSinceLastAd {
			get 
			{ 
				return PlayerPrefs.GetInt (KeyGamesSinceLastAd, 0); 
			}
			set
			{
				PlayerPrefs.SetInt (KeyGamesSinceLastAd, value);
			}
		}

		/// <summary>
		/// Unlike the other flags, only a stored 1 counts as true, so any other nonzero value reads
		/// as false.
		/// </summary>
		public static bool IsGameOver {
			get 
			{ 
				return PlayerPrefs.GetInt (KeyGameOver, 0) == 1; 
			}
			set
			{
				PlayerPrefs.SetInt (KeyGameOver, (value ? 1 : 0));
			}
		}

		public static string Name {
			get
			{
				return PlayerPrefs.GetString (KeyPlayerName, string.Empty) ?? string.Empty;
			}
			set
			{
				PlayerPrefs.SetString (KeyPlayerName, value);
			}
		}

		/// <summary>
		/// Like IsGuest below, this defaults to true until a value has been stored.
		/// </summary>
		public static bool DisplayLogin {
			get
			{
				return PlayerPrefs.GetInt (KeyDisplayLogin, 1) != 0;
			}
			set 
			{
				PlayerPrefs.SetInt (KeyDisplayLogin, (value ? 1 : 0));
			}
		}

		public static bool IsGuest {
			get 
			{
				return PlayerPrefs.GetInt (KeyGuest, 1) != 0;
			}
			set
			{
				PlayerPrefs.SetInt (KeyGuest, (value ? 1 : 0));
			}
		}

		/// <summary>
		/// Returns -1 when no avatar index has been saved yet, so callers can tell "not chosen"
		/// apart from index 0.
		/// </summary>
		public static int AvatarIndex {
			get 
			{
				return PlayerPrefs.GetInt (KeyAvatar, -1);
			}
			set
			{
				PlayerPrefs.SetInt (KeyAvatar, value);
			}
		}
		#endregion

		#region Action
		/// <summary>
		/// With ads disabled the counter is reset to 0 after each finished game; otherwise it grows
		/// by one, for example from 2 to 3, through a read and then a write of the stored integer.
		/// </summary>
		public static void GameDidFinish() {

			if (AdsDisabled) {
				GamesPlayedSinceLastAd = 0;
			} else {
				GamesPlayedSinceLastAd++;
			}
		}
		#endregion

	}
}
