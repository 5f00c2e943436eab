/*
 * Chooses a canvas layout by firing an animator trigger made of the serialized trigger name plus a
 * suffix. The suffix is picked from the screen's height-to-width ratio.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace CHModel
{
    public class CHCanvas : MonoBehaviour
    {
        private Animator animator;

        [SerializeField]
        private string trigger;

        [DllImport("__Internal")]
        public static extern int GetDevice();

        void Awake ()
        {
            animator = GetComponent<Animator>();
            if (!animator)
            {
                return;
            }

            // The default, iPhone, matches no branch below, so no trigger fires.
            CHDevice device = CHDevice.iPhone;

            // Height based rules
            float heightDimension = Screen.height / Screen.width;

            // Pixel XL 2 dimension
            if (heightDimension >= 2.0f)
            {
                // Screen.height / Screen.width divides integers, so the ratio is truncated.
                // 2880/1440 and 2436/1125 both give 2 and select this branch, while 1334/750 gives
                // 1.
                device = CHDevice.PixelXL2;
            }

            // Adjust canvas size based on device
            if (device == CHDevice.iPhoneX || device == CHDevice.PixelXL2)
            {
                animator.SetTrigger(trigger + "Tall");
            }
            else if (device == CHDevice.iPad)
            {
                animator.SetTrigger(trigger + "Wide");
            }
            else if (device == CHDevice.iPhoneSE)
            {
                animator.SetTrigger(trigger + "Small");
            }
        }
    }
}
