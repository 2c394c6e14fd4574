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
            this.url = url;
            m_Path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (m_Path != null && File.Exists(m_Path)) m_Bytes = File.ReadAllBytes(m_Path);
            else error = "file not found: " + m_Path;
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        /// <summary>Null on success.</summary>
        public string error { get; private set; }
        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>A new texture sized from the PNG header (0x0 if none), named after the file.</summary>
        public Texture2D texture
        {
            get
            {
                int w, h;
                Texture2D.PngSize(m_Bytes, out w, out h);
                return new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(m_Path ?? "") };
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { m_Bytes = null; }
    }
}
