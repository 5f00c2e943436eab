/*
 * Keeps the serialized avatar sprites as a singleton that survives scene loads, and answers count
 * and index lookups for the menu's avatar picker.
 */
using UnityEngine;

namespace CHModel
{
    public class CHAvatar : MonoBehaviour
    {
        private static CHAvatar instance = null;

        [SerializeField]
        Sprite[] avatars;

        public static CHAvatar Instance
        {
            get { return instance; }
        }

        public int Count
        {
            get { return avatars.Length; }
        }

	    // Use this for initialization
	    void Awake ()
        {
            // The first instance wins and survives scene loads. Later copies neither replace it
            // nor get destroyed.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public Sprite AvatarAt(int index)
        {
            // Out-of-range or negative indices, and an empty array, return null instead of
            // throwing.
            if (avatars.Length > 0 && index >= 0 && index < avatars.Length)
            {
                return avatars[index];
            }
            return null;
        }
    }
}
