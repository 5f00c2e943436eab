/*
 * Holds tuning values for networking, turn length, ads and store links as static properties fed by
 * Unity's RemoteSettings. ReadRemoteSettings has to run first: it fills each property from a
 * built-in default once and subscribes UpdateRemoteSettings to RemoteSettings.Updated. Each update
 * re-reads each key with its default as the fallback, clamps the player count, reparses the
 * offline player list and then raises HasUpdatesEvent through EventManager when it is available.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// A container object for remote settings (AB Test) as obtained    
/// </summary>
namespace CHModel
{
	public sealed class CHRemoteSettings
	{
		#region Events

		/// <summary>
		/// Event name raised after remote values are applied; listeners should re-read the
		/// properties when it fires.
		/// </summary>
		public const string HasUpdatesEvent = "CHRSDidUpdateSettings";

		#endregion

		#region Default Settings & its Keys

		/// <summary>
		/// Becomes true at the end of ReadRemoteSettings, so later calls neither reset values to
		/// defaults nor attach the update handler a second time.
		/// </summary>
		private static bool configured = false;

		/// <summary>
		/// Pairs a remote key with the value used before any update arrives and whenever that key
		/// has no remote value.
		/// </summary>
		private struct CHSetting<T>
		{
			public string Key;
			public T Default;

			public CHSetting (string key, T value)
			{
				Key = key;
				Default = value;
			}
		}

		/// <summary>
		/// Declares key and default for each setting; the generic type picks which RemoteSettings
		/// getter reads it.
		/// </summary>
		private struct Settings
		{
			public static CHSetting<float> NetworkTimeout = new CHSetting<float> ("NetworkTimeout", 45.0f);

			public static CHSetting<float> PlayerTurnDuration = new CHSetting<float> ("PlayerTurnDuration", 45.0f);

			public static CHSetting<string> GameVersion = new CHSetting<string>("GameVersion", "v1");

			public static CHSetting<float> NetworkRoomWaitDuration = new CHSetting<float> ("NetworkRoomWaitDuration", 15.0f);

			public static CHSetting<int> InterstitialAdInterval = new CHSetting<int>("InterstitialAdInterval", 1);

			/// <summary>
			/// The default of 2 lies inside the 2 to 4 range that UpdateRemoteSettings enforces on
			/// remote values.
			/// </summary>
			public static CHSetting<int> MaximumPlayersPerGame = new CHSetting<int> ("MaximumPlayersPerGame", 2);

			public static CHSetting<int> OfflineDifficulty = new CHSetting<int> ("OfflineDifficulty", 3);

			public static CHSetting<float> NetworkOfflinePlayerWaitDuration = new CHSetting<float> ("NetworkOfflinePlayerWaitDuration", 10.0f);

			public static CHSetting<string> NetworkOfflinePlayerNames = new CHSetting<string>("NetworkOfflinePlayerNames", string.Empty);

			/// <summary>
			/// Lower and upper bounds use separate keys; unlike the player count, they are applied
			/// exactly as received, without clamping.
			/// </summary>
			public static CHSetting<float> NetworkOPBoxCloseDelayMin = new CHSetting<float> ("NetworkOPBoxCloseDelayMin", 1.0f);
			public static CHSetting<float> NetworkOPBoxCloseDelayMax = new CHSetting<float> ("NetworkOPBoxCloseDelayMax", 3.0f);
			public static CHSetting<float> NetworkOPConsecBoxCloseDelayMin = new CHSetting<float> ("NetworkOPConsecBoxCloseDelayMin", 0.5f);
			public static CHSetting<float> NetworkOPConsecBoxCloseDelayMax = new CHSetting<float> ("NetworkOPConsecBoxCloseDelayMax", 1.5f);

			public static CHSetting<string> AppStoreURL = new CHSetting<string>("AppStoreURL", "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8");
			public static CHSetting<string> PlayStoreURL = new CHSetting<string>("PlayStoreURL", "market://details?id=in.selsavel.dotlands&hl=en");
		}
		#endregion

		#region Properties

		/// <summary>
		/// Read-only outside the class; until ReadRemoteSettings runs these hold type defaults such
		/// as 0 or null.
		/// </summary>
		public static float NetworkTimeout {
			get;
			private set;
		}

		public static float PlayerTurnDuration {
			get;
			private set;
		}

		public static string GameVersion {
			get;
			private set;
		}

		public static float NetworkRoomWaitDuration {
			get;
			private set;
		}

		public static int InterstitialAdInterval {
			get;
			private set;
		}

		public static int MaximumPlayersPerGame {
			get;
			private set;
		}

		public static int OfflineDifficulty {
			get;
			private set;
		}

		public static float NetworkOfflinePlayerWaitDuration {
			get;
			private set;
		}

		/// <summary>
		/// Replaced with the result of parsing the ';'-separated setting string, both at startup
		/// and on each update.
		/// </summary>
		public static List<CHOfflinePlayerProfile> NetworkOfflinePlayerNames {
			get;
			private set;
		}
        
		public static float NetworkOPBoxCloseDelayMin {
			get;
			private set;
		}

		public static float NetworkOPBoxCloseDelayMax {
			get;
			private set;
		}

		public static float NetworkOPConsecBoxCloseDelayMin {
			get;
			private set;
		}

		public static float NetworkOPConsecBoxCloseDelayMax {
			get;
			private set;
		}

		public static string AppStoreURL {
			get;
			private set;
		}

		public static string PlayStoreURL {
			get;
			private set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Repeated calls return at once, so defaults are applied and the handler attached only on
		/// the first call. Properties hold defaults immediately; remote values arrive only when
		/// RemoteSettings raises Updated.
		/// </summary>
		public static void ReadRemoteSettings()
		{
            if (CHRemoteSettings.configured) {
                // Already configured
                return;
            }

			NetworkTimeout = Settings.NetworkTimeout.Default; 
			PlayerTurnDuration = Settings.PlayerTurnDuration.Default;
			GameVersion = Settings.GameVersion.Default;
			NetworkRoomWaitDuration = Settings.NetworkRoomWaitDuration.Default;
			InterstitialAdInterval = Settings.InterstitialAdInterval.Default;
			MaximumPlayersPerGame = Settings.MaximumPlayersPerGame.Default;
			OfflineDifficulty = Settings.OfflineDifficulty.Default;
			NetworkOfflinePlayerWaitDuration = Settings.NetworkOfflinePlayerWaitDuration.Default;
			NetworkOfflinePlayerNames = CHOfflinePlayerProfile.Parse(Settings.NetworkOfflinePlayerNames.Default, ';');
			NetworkOPBoxCloseDelayMin = Settings.NetworkOPBoxCloseDelayMin.Default;
			NetworkOPBoxCloseDelayMax = Settings.NetworkOPBoxCloseDelayMax.Default;
			NetworkOPConsecBoxCloseDelayMin = Settings.NetworkOPConsecBoxCloseDelayMin.Default;
			NetworkOPConsecBoxCloseDelayMax = Settings.NetworkOPConsecBoxCloseDelayMax.Default;
			AppStoreURL = Settings.AppStoreURL.Default;
			PlayStoreURL = Settings.PlayStoreURL.Default;

			// Remote Settings class contract is a bit flaky , the value is manually pulled rather than 
			// being a directly accessible field. So we subscribe to the event and refetch value
			RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);

			CHRemoteSettings.configured = true;
		}

		/// <summary>
		/// Runs on each RemoteSettings.Updated. Because each getter falls back to the local
		/// default, a key missing remotely restores the default rather than keeping an earlier
		/// remote value.
		/// </summary>
		private static void UpdateRemoteSettings()
		{
			NetworkTimeout = RemoteSettings.GetFloat (Settings.NetworkTimeout.Key, Settings.NetworkTimeout.Default);

			PlayerTurnDuration = RemoteSettings.GetFloat (Settings.PlayerTurnDuration.Key, Settings.PlayerTurnDuration.Default);

			GameVersion = RemoteSettings.GetString (Settings.GameVersion.Key, Settings.GameVersion.Default);

			NetworkRoomWaitDuration = RemoteSettings.GetFloat (Settings.NetworkRoomWaitDuration.Key, Settings.NetworkRoomWaitDuration.Default);

			InterstitialAdInterval = RemoteSettings.GetInt (Settings.InterstitialAdInterval.Key, Settings.InterstitialAdInterval.Default);

			MaximumPlayersPerGame = RemoteSettings.GetInt (Settings.MaximumPlayersPerGame.Key, Settings.MaximumPlayersPerGame.Default);

			OfflineDifficulty = RemoteSettings.GetInt (Settings.OfflineDifficulty.Key, Settings.OfflineDifficulty.Default);

			NetworkOfflinePlayerWaitDuration = RemoteSettings.GetFloat (Settings.NetworkOfflinePlayerWaitDuration.Key, Settings.NetworkOfflinePlayerWaitDuration.Default);

			// Kept as a raw string here and parsed only after the other values are assigned.
			string npData = RemoteSettings.GetString (Settings.NetworkOfflinePlayerNames.Key, Settings.NetworkOfflinePlayerNames.Default);

			NetworkOPBoxCloseDelayMin = RemoteSettings.GetFloat (Settings.NetworkOPBoxCloseDelayMin.Key, Settings.NetworkOPBoxCloseDelayMin.Default);

			NetworkOPBoxCloseDelayMax = RemoteSettings.GetFloat (Settings.NetworkOPBoxCloseDelayMax.Key, Settings.NetworkOPBoxCloseDelayMax.Default);

			NetworkOPConsecBoxCloseDelayMin = RemoteSettings.GetFloat (Settings.NetworkOPConsecBoxCloseDelayMin.Key, Settings.NetworkOPConsecBoxCloseDelayMin.Default);

			NetworkOPConsecBoxCloseDelayMax = RemoteSettings.GetFloat (Settings.NetworkOPConsecBoxCloseDelayMax.Key, Settings.NetworkOPConsecBoxCloseDelayMax.Default);

			CHRemoteSettings.AppStoreURL = RemoteSettings.GetString (Settings.AppStoreURL.Key, Settings.AppStoreURL.Default);

			CHRemoteSettings.PlayStoreURL = RemoteSettings.GetString (Settings.PlayStoreURL.Key, Settings.PlayStoreURL.Default);

			// Rectify Minimum & Maximum Game Players
			MaximumPlayersPerGame = System.Math.Max (MaximumPlayersPerGame, 2);
			// Together with the Max call above this clamps to the range 2 to 4: a remote 1 becomes
			// 2, 6 becomes 4 and 3 stays 3.
			MaximumPlayersPerGame = System.Math.Min (MaximumPlayersPerGame, 4);

			NetworkOfflinePlayerNames = CHOfflinePlayerProfile.Parse(npData, ';');

			// Listeners are notified only when EventManager reports availability; otherwise the
			// values still change, just without an event.
			if (EventManager.IsAvailable) {
				EventManager.TriggerEvent (HasUpdatesEvent);
			}
		}
		#endregion
	}
}
