/*
 * Holds one player's state and mirrors it onto the optional UI elements it references. HasTurn,
 * IsAvailable, Progress and the visibility flags have no backing field and are read back from
 * their indicators, so if an indicator is unassigned the setter has no effect and the getter
 * returns a fixed default. Properties packs the player into a Photon Hashtable under string keys
 * and, when assigned, applies only the keys present. Setting AvatarIndex or FacebookIdentifier
 * refreshes the picture, preferring a built-in avatar over a downloaded one.
 */
using CHNetwork;
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

namespace CHModel
{
	public class CHPlayer : MonoBehaviour
	{
		private const string KeyName = "name";
		private const string KeyIdentifier = "identifier";
		private const string KeyFBIdentifier = "fbidentifier";
		private const string KeyAvailable = "available";
		private const string KeyScore = "score";
		private const string KeyTurn = "turn";
		private const string KeyAvatarIndex = "avatar";
		private const string KeyColor = "color";

		private string playerName;

		private int score;

		private int avatarIndex;

		private string facebookIdentifier;

		[SerializeField]
		private Text NameField;

		[SerializeField]
		private Text ScoreField;

		[SerializeField]
		private Image ProgressIndicator;

		[SerializeField]
		private Image TurnIndicator;

		[SerializeField]
		private Image QuitIndicator;

		[SerializeField]
		private Image SearchIndicator;

		public Image Picture;
		
		public Mask PictureMask;

		public string Name
		{
			set
			{
				playerName = value;

				if (NameField != null)
				{
					NameField.text = playerName;
				}
			}
			get
			{
				return playerName;
			}
		}

		public int Identifier
		{
			set;
			get;
		}

		public string FacebookIdentifier
		{
			set
			{
				facebookIdentifier = value;
				UpdateProfilePicture();
			}

			get
			{
				return facebookIdentifier;
			}
		}

		public int AvatarIndex
		{
			set
			{
				avatarIndex = value;
				UpdateProfilePicture();
			}

			get
			{
				return avatarIndex;
			}
		}

		/// <summary>
		/// Availability is stored as the QuitIndicator being hidden. Marking a player unavailable
		/// also clears HasTurn, and without a QuitIndicator the player always reads as available.
		/// </summary>
		public bool IsAvailable
		{
			set
			{
				if (QuitIndicator)
				{
					QuitIndicator.gameObject.SetActive(!value);
				}

				if (!value)
				{
					HasTurn = false;
				}
			}

			get
			{
				if (QuitIndicator != null)
				{
					return !QuitIndicator.gameObject.activeSelf;
				}

				return true;
			}
		}

		public int Score
		{
			set
			{
				score = value;

				if (ScoreField != null)
				{
					ScoreField.text = string.Empty + score;
				}
			}

			get
			{
				return score;
			}
		}

		/// <summary>
		/// Reads true only while the TurnIndicator is active and the player is available, so an
		/// unavailable player reports no turn even if the indicator is on.
		/// </summary>
		public bool HasTurn
		{
			set
			{
				if (TurnIndicator != null)
				{
					TurnIndicator.gameObject.SetActive(value);
				}
			}

			get
			{
				bool hasTurn =  TurnIndicator != null ? TurnIndicator.gameObject.activeSelf : false;
				return hasTurn && IsAvailable;
			}
		}

		/// <summary>
		/// Colors both the score text and the progress indicator. The getter reads the score text's
		/// color and falls back to white.
		/// </summary>
		public Color FillColor
		{
			set
			{
				if (ScoreField != null)
				{
					ScoreField.color = value;
				}

				if (ProgressIndicator != null)
				{
					ProgressIndicator.color = value;
				}
			}

			get
			{
				return ScoreField != null ? ScoreField.color : Color.white;
			}
		}

		/// <summary>
		/// The player's own color, separate from FillColor. CHOfflinePlayer passes it to the grid
		/// when marking edges.
		/// </summary>
		public Color Color
		{
			set;
			get;
		}

		public float Progress
		{
			set
			{
				if (ProgressIndicator)
				{
					ProgressIndicator.fillAmount = value;
				}
			}

			get
			{
				return ProgressIndicator != null ? ProgressIndicator.fillAmount : 0;
			}
		}

		public bool IsProgressVisible
		{
			set
			{
				if (ProgressIndicator)
				{
					ProgressIndicator.gameObject.SetActive(value);
				}
			}

			get
			{
				return ProgressIndicator != null ? ProgressIndicator.gameObject.activeSelf : false;
			}
		}

		public bool IsScoreVisible
		{
			set
			{
				if (ScoreField)
				{
					ScoreField.gameObject.SetActive(value);
				}
			}

			get
			{
				return ScoreField != null ? ScoreField.gameObject.activeSelf : false;
			}
		}

		/// <summary>
		/// While searching, the search indicator takes the name field's place and its animation
		/// phase is offset by identifier.
		/// </summary>
		public bool IsSearching
		{
			set
			{
				if (SearchIndicator)
				{
					SearchIndicator.gameObject.SetActive(value);
				}

				if (NameField)
				{
					NameField.gameObject.SetActive(!value);
				}

				OffsetSearchAnimation();
			}

			get
			{
				return SearchIndicator ? SearchIndicator.gameObject.activeSelf : false;
			}
		}

		/// <summary>
		/// The property setters are used so the UI shows the defaults. avatarIndex and
		/// facebookIdentifier are assigned through their fields, which skips the picture refresh.
		/// </summary>
		private void Awake()
		{
			avatarIndex = 0;
			facebookIdentifier = string.Empty;

			Score = 0;
			Name = "Player";
			Identifier = -1;
			IsAvailable = true;
			HasTurn = false;
			Progress = 1;

			IsProgressVisible = false;
			IsScoreVisible = false;
		}

		/// <summary>
		/// Keeps the name, identifier, avatar and color.
		/// </summary>
		public void Reset()
		{
			Score = 0;
			IsAvailable = true;
			HasTurn = false;
		}

		/// <summary>
		/// Copies name, identifier, score, availability, turn and Color. The avatar and Facebook
		/// identifier are not copied.
		/// </summary>
		public void Copy(CHPlayer player)
		{
			if (!player)
			{
				return;
			}

			Name = player.Name;
			Identifier = player.Identifier;
			Score = player.Score;
			IsAvailable = player.IsAvailable;
			HasTurn = player.HasTurn;
			Color = player.Color;
		}

		public Hashtable Properties {

			set
			{
				if (value == null)
				{
					return;
				}

				// A non-string name value yields a null name, while the direct casts below throw
				// on a mismatched type.
				if (value.ContainsKey(KeyName))
				{
					Name = value[KeyName] as string;
				}
				
				if (value.ContainsKey(KeyIdentifier))
				{
					Identifier = (int)value[KeyIdentifier];
				}
				
				if (value.ContainsKey(KeyAvatarIndex))
				{
					AvatarIndex = (int)value[KeyAvatarIndex];
				}

				if (value.ContainsKey(KeyFBIdentifier))
				{
					FacebookIdentifier = value[KeyFBIdentifier] as string;
				}

				if (value.ContainsKey(KeyScore))
				{
					Score = (int)value[KeyScore];
				}

				if (value.ContainsKey(KeyAvailable))
				{
					IsAvailable = (bool)value[KeyAvailable];
				}

				if (value.ContainsKey(KeyTurn))
				{
					HasTurn = (bool)value[KeyTurn];
				}
			}

			// Color is not included in the table.
			get
			{
				Hashtable properties = new Hashtable()
				{
					{KeyName, Name},
					{KeyIdentifier, Identifier},
					{KeyFBIdentifier, FacebookIdentifier},
					{KeyScore, Score},
					{KeyAvailable, IsAvailable},
					{KeyTurn, HasTurn},
					{KeyAvatarIndex, AvatarIndex}
				};

				return properties;
			}
		}

		/// <summary>
		/// Advances the animator by 0.1 s per unit of |Identifier|, clamped to at most 1 s, so
		/// players' indicators start at different phases. For example, identifier 3 gives 0.3 s and
		/// identifier 12 is capped at 1 s.
		/// </summary>
		private void OffsetSearchAnimation()
		{
			if (!IsSearching)
			{
				return;
			}

			Animator anim = SearchIndicator.GetComponent<Animator>();

			if (!anim)
			{
				return;
			}

			float time = 0.1f * Mathf.Abs(Identifier);
			time = Mathf.Max(time, 0);
			time = Mathf.Min(time, 1);

			anim.Update(time);
		}

		/// <summary>
		/// Hides the picture, then shows a built-in avatar with the mask off when avatarIndex lies
		/// in 0..Count-1. Otherwise it downloads the Facebook picture if an identifier is set.
		/// </summary>
		private void UpdateProfilePicture()
		{
			CHAvatar avatars = CHAvatar.Instance;

			if (!Picture || !avatars)
			{
				return;
			}

			Picture.gameObject.SetActive(false);

			if (avatarIndex > -1 && avatarIndex < avatars.Count)
			{
				Picture.gameObject.SetActive(true);
				Picture.sprite = avatars.AvatarAt(AvatarIndex);

				if (PictureMask)
				{
					PictureMask.enabled = false;
				}
			}
			else if (facebookIdentifier.Length > 0)
			{
				CHNetworkUtilities networkUtilities = CHNetworkUtilities.Instance;
				
				networkUtilities.DownloadFacebookUserProfilePicture(FacebookIdentifier, true, this, (string error, WWW response) =>
				{
					// The download is applied only if avatarIndex is negative when it completes,
					// so a built-in avatar chosen in the meantime is kept.
					if (response != null && response.texture != null && avatarIndex < 0)
					{
						Picture.gameObject.SetActive(true);
						// The sprite spans the whole texture with a centered pivot.
						Picture.sprite = Sprite.Create(response.texture, new Rect(0.0f, 0.0f, response.texture.width, response.texture.height), new Vector2(0.5f, 0.5f));

						if (PictureMask)
						{
							PictureMask.enabled = true;
						}
					}
				});
			}
		}
	}
}
