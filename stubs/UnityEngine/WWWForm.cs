// Stand-in for UnityEngine.WWWForm (Unity engine): fields sent url-encoded.
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder m_pobjFields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_pobjFields.Length > 0)
            {
                m_pobjFields.Append('&');
            }
            m_pobjFields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>
        /// Unity's WWWForm also offers headers; this stub gives only the body.
        /// </summary>
        public byte[] data => Encoding.UTF8.GetBytes(m_pobjFields.ToString());
    }
}
