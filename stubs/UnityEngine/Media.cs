// Stand-in for the Unity engine's Animator (stores triggers and bools), AudioSource, AudioClip, Sprite, Texture2D,
// the yield instructions WaitForSecondsRealtime and WWW (file:// from disk, http(s) through HttpClient)
// and Unity's remote-settings service RemoteSettings (a key/value store that the host or a test fills).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>
        /// A trigger set here is never reset, while Unity resets a trigger once a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        /// <summary>Whether SetTrigger was called with this name.</summary>
        public bool WasTriggered(string name)
        {
            return triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }

        /// <summary>
        /// Update is empty in this stub, while Unity's Animator.Update advances the animator's
        /// state by deltaTime.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying, which then stays true until Pause or Stop; in Unity isPlaying
        /// also turns false when the clip finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// This stub ignores rect and pivot, while Unity cuts the sprite from that part of the
        /// texture around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Engine.time + time;
        }

        public override bool keepWaiting
        {
            get { return Engine.time < until; }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> download;
        private byte[] data;
        private string failure;

        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.Ordinal))
            {
                try
                {
                    data = File.ReadAllBytes(url.Substring("file://".Length));
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
            }
            else
            {
                download = client.GetByteArrayAsync(url);
            }
        }

        public bool isDone
        {
            get { return download == null || download.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public byte[] bytes
        {
            get
            {
                if (data == null && download != null && download.IsCompletedSuccessfully)
                {
                    data = download.Result;
                }
                return data ?? new byte[0];
            }
        }

        public string error
        {
            get { return download != null && download.IsFaulted ? download.Exception.InnerException.Message : failure; }
        }

        // A PNG's size from its header; null for anything else
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G')
                {
                    return null;
                }
                int width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                int height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return new Texture2D(width, height);
            }
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        /// <summary>The service's values, as the host or a test sets them.</summary>
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) ? Convert.ToString(v) : defaultValue;
        }

        /// <summary>
        /// ForceUpdate only raises Updated at once, without fetching anything, while Unity requests
        /// the values from its service first.
        /// </summary>
        public static void ForceUpdate()
        {
            if (Updated != null)
            {
                Updated();
            }
        }
    }
}
