// Stand-in for the Unity engine: WWW, here for file:// URLs only; the file is read at once.
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly byte[] m_Bytes;

        public WWW(string url)
        {
            string path = Path.GetFullPath(url.StartsWith("file://") ? url.Substring(7) : url);
            if (File.Exists(path))
            {
                m_Bytes = File.ReadAllBytes(path);
            }
            else
            {
                error = "Couldn't open file " + path;
            }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public string error { get; private set; }

        public string text
        {
            get { return m_Bytes == null ? "" : System.Text.Encoding.UTF8.GetString(m_Bytes); }
        }

        // A texture of the size in the PNG header (big-endian width and height at bytes 16 and 20); null for other data.
        public Texture2D texture
        {
            get
            {
                if (m_Bytes == null || m_Bytes.Length < 24 || m_Bytes[1] != 'P' || m_Bytes[2] != 'N' || m_Bytes[3] != 'G')
                {
                    return null;
                }
                return new Texture2D(BigEndian(16), BigEndian(20));
            }
        }

        private int BigEndian(int at)
        {
            return m_Bytes[at] << 24 | m_Bytes[at + 1] << 16 | m_Bytes[at + 2] << 8 | m_Bytes[at + 3];
        }
    }
}
