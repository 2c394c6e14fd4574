// Stand-in for the Unity engine: audio clips (length only), sources (play state over scaled time, traced) and the listener volume.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;

        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
        }
    }

    /// <summary>Plays nothing: a play is traced ("audio", clip name) and isPlaying holds for the clip's length (until Stop when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop, m_Mute;
        [NonSerialized] float m_End = float.NegativeInfinity;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Math.Clamp(value, 0f, 1f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool isPlaying { get { return m_End > Time.time; } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (m_Clip == null) return;
            m_End = m_Loop ? float.PositiveInfinity : Time.time + delay + m_Clip.length;
            EngineHost.Emit("audio", m_Clip.name);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_End = Math.Max(m_End, Time.time + clip.length);
            EngineHost.Emit("audio", clip.name);
        }
        public void Stop() { m_End = float.NegativeInfinity; }
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>Master volume, 0..1 (nothing is heard either way).</summary>
        public static float volume { get; set; } = 1f;
    }
}
