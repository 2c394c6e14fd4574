// Stand-in for the Unity engine: WWW reading local files (file:// URLs or plain paths) synchronously; done as soon as made.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Path;
        byte[] m_Bytes;

        public WWW(string url)
        {
            m_Path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (m_Path != null && File.Exists(m_Path)) m_Bytes = File.ReadAllBytes(m_Path);
            else error = "file not found: " + m_Path;
        }

        public bool isDone { get { return true; } }
        /// <summary>Null on success.</summary>
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        /// <summary>A new texture sized from the PNG header (0x0 if none), named after the file.</summary>
        public Texture2D textureNonReadable
        {
            get
            {
                var t = Texture2D.FromPng(m_Bytes);
                t.name = Path.GetFileNameWithoutExtension(m_Path ?? "");
                return t;
            }
        }

        public void Dispose() { m_Bytes = null; }
    }
}
