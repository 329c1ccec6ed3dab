// Stand-in for HTMLEngine.Core.Reader (HTML Engine for NGUI): walks HTML text as runs of text and tags.
using System.Net;

namespace HTMLEngine.Core
{
    public class Reader
    {
        private readonly string m_strSource;
        private int m_n32Pos;

        public Reader(string source)
        {
            m_strSource = source ?? string.Empty;
        }

        public bool IsEnd
        {
            get { return m_n32Pos >= m_strSource.Length; }
        }

        public bool IsOnTag
        {
            get { return !IsEnd && m_strSource[m_n32Pos] == '<' && m_strSource.IndexOf('>', m_n32Pos) > 0; }
        }

        public string ReadTag()
        {
            int n32End = m_strSource.IndexOf('>', m_n32Pos);
            string strTag = m_strSource.Substring(m_n32Pos + 1, n32End - m_n32Pos - 1).Trim();
            m_n32Pos = n32End + 1;
            return strTag;
        }

        public string ReadText()
        {
            int n32End = m_strSource.IndexOf('<', m_n32Pos + 1);
            if (n32End < 0)
            {
                n32End = m_strSource.Length;
            }
            string strText = m_strSource.Substring(m_n32Pos, n32End - m_n32Pos);
            m_n32Pos = n32End;
            return WebUtility.HtmlDecode(strText);
        }
    }
}
