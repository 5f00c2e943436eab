/*
 * Parses a separator-joined list of offline opponent profiles, each entry written as name:index.
 * Parse returns an empty list for null or empty data, and also when splitting yields fewer than
 * two entries, so a list holding one profile is never returned.
 */
using System.Collections.Generic;
using CHController;
using UnityEngine;

namespace CHModel
{
	public class CHOfflinePlayerProfile
	{
		//string Name:AvatarIndex
		public string Name;

		public int AvatarIndex;

		/// <summary>
		/// An entry with no colon or more than one colon gets an empty name and avatar 0. A
		/// non-numeric index keeps the name, logs, and leaves avatar 0.
		/// </summary>
		private CHOfflinePlayerProfile(string data)
		{
			string name = string.Empty;
			int avatarIndex = 0;

			if (data.Contains(":"))
			{
				string[] components = data.Split(':');
				
				if (components.Length == 2)
				{
					name = components[0];

					try
					{
						avatarIndex = System.Convert.ToInt32(components[1]);
					}
					catch
					{
						Debug.Log("Conversion error");
					}
				}
			}

			Name = name;
			AvatarIndex = avatarIndex;
		}

		public static List<CHOfflinePlayerProfile> Parse(string data, char separator)
		{
			List<CHOfflinePlayerProfile> players = new List<CHOfflinePlayerProfile>();

			if (string.IsNullOrEmpty(data))
			{
				return players;
			}
			
			string[] components = data.Split(separator);

			if (components.Length < 2)
			{
				return players;
			}

			foreach (string comp in components)
			{
				players.Add(new CHOfflinePlayerProfile(comp));
			}
			
			return players;
		}
	}
}
