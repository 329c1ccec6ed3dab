// Stand-in for UnityEngine.TextAsset (Unity engine): a file under the Resources folder.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_arrBytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_arrBytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_arrBytes; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_arrBytes).TrimStart('\uFEFF'); }
        }
    }
}
