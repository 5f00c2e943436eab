/*
 * Shows a name, a score string and a profile image through optional UI elements. Each getter
 * returns what is displayed, or an empty string or null when the element is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CHModel
{
	public class CHPlayerScore : MonoBehaviour
	{
		public Text NameField;

		public Text ScoreField;

		public Image ProfilePicture;

		public string Name
		{
			set
			{
				if (NameField != null)
				{
					NameField.text = value;
				}
			}

			get
			{
				return NameField != null ? NameField.text : string.Empty;
			}
		}

		public string Score
		{
			set
			{
				if (ScoreField != null)
				{
					ScoreField.text = value;
				}
			}

			get
			{
				return ScoreField != null ? ScoreField.text : string.Empty;
			}
		}

		/// <summary>
		/// A null sprite hides the image and leaves the previous sprite assigned.
		/// </summary>
		public Sprite ProfileImage
		{
			set
			{
				if (ProfilePicture != null)
				{
					if (value != null)
					{
						ProfilePicture.sprite = value;
					}
					
					ProfilePicture.gameObject.SetActive(value != null);
				}
			}

			get
			{
				return ProfilePicture != null ? ProfilePicture.sprite : null;
			}
		}

		private void Awake()
		{
		}
	}
}
