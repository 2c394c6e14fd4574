// Stand-in for the Unity engine: audio clips (length only), sources (play state over scaled time, traced) and the listener volume.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
        }
    }

    /// <summary>Plays nothing: a play is traced ("audio", clip name) and isPlaying holds for the clip's length (until Stop when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        [NonSerialized] float m_End = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Math.Clamp(value, 0f, 1f); } }
        public bool loop { get; set; }
        public bool isPlaying { get { return m_End > Time.time; } }

        public void Play()
        {
            if (clip == null) return;
            m_End = loop ? float.PositiveInfinity : Time.time + clip.length;
            EngineHost.Emit("audio", clip.name);
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            m_End = Math.Max(m_End, Time.time + clip.length);
            EngineHost.Emit("audio", clip.name);
        }
        public void Stop() { m_End = float.NegativeInfinity; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
