/*
 * Gives a UI Button an optional click sound that respects the stored sound preference, and exposes
 * the Image's enabled flag as Visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CHModel
{
    public class CHButton : MonoBehaviour
    {
        private Image image;
        private Button button;

        public AudioSource Audio;

        public bool Visible
        {
            get { return image.enabled; }
            set { image.enabled = value; }
        }

        // Use this for initialization
        void Awake ()
        {
            image = GetComponent<Image>();
            button = GetComponent<Button>();
            if (button)
            {
                // The listener is added once, in Awake, and only if a Button component is present.
                button.onClick.AddListener(delegate {
                    DidClick();
                });
            }
        }

        private void DidClick()
        {
            // No sound plays when no source is assigned or when sound is turned off in
            // preferences.
            if (!Audio || !CHPlayerPreferences.SoundEnabled)
            {
                return;
            }
            // The check skips Play when the source's object is inactive in the hierarchy.
            if (Audio.gameObject.activeInHierarchy)
            {
                Audio.Play();
            }
        }
    }
}
