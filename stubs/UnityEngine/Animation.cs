// Stand-in for the Unity engine: Animator (remembers the state it was told to play) and ParticleSystem (play/stop flags).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Start;

        public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
        public int fullPathHash { get { return m_Name == null ? 0 : Animator.StringToHash("Base Layer." + m_Name); } }
        public int nameHash { get { return fullPathHash; } }
        /// <summary>Seconds since Play, each state taken as one second long.</summary>
        public float normalizedTime { get { return m_Name == null ? 0f : Time.time - m_Start; } }
        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
    }

    /// <summary>No controller or clips: Play records the state (and traces it), the state info reports it back.</summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        [NonSerialized] string m_State;
        [NonSerialized] float m_Start;
        [SerializeField] float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        /// <summary>Stand-in extra: the name of the state last played (null before any Play).</summary>
        public string currentState { get { return m_State; } }

        /// <summary>FNV-1a over the UTF-16 code units, as a signed int.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                int hash = (int)h;
                lock (s_Names) s_Names[hash] = name;
                return hash;
            }
        }

        public void Play(string stateName) { Play(stateName, -1); }
        public void Play(string stateName, int layer)
        {
            m_State = stateName;
            m_Start = Time.time;
            EngineHost.Emit("anim", name + ": " + stateName);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1); }
        public void Play(int stateNameHash, int layer)
        {
            string n;
            lock (s_Names) s_Names.TryGetValue(stateNameHash, out n);
            Play(n ?? stateNameHash.ToString(), layer);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_Start = m_Start };
        }
    }

    /// <summary>Emits nothing; only whether it plays and its settings are kept.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        [SerializeField] float m_GravityModifier;

        public bool isPlaying { get { return m_Playing; } }
        public float gravityModifier { get { return m_GravityModifier; } set { m_GravityModifier = value; } }

        /// <summary>Plays this system and the ones below it, as Unity does by default.</summary>
        public void Play() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = true; }
        public void Stop() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = false; }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
