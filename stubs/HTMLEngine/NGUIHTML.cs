// Stand-in for NGUIHTML (HTML Engine for NGUI): shows its html as plain text on a child label, links as child labels.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HTMLEngine;
using HTMLEngine.Core;
using HTMLEngine.NGUI;
using UnityEngine;

public class NGUIHTML : MonoBehaviour
{
    private static readonly Regex s_regexHref = new Regex("href\\s*=\\s*[\"']?([^\"'\\s>]*)", RegexOptions.IgnoreCase);

    public int maxLineWidth;
    public Color m_FontColor = Color.white;

    private string m_strHtml = string.Empty;
    private string m_strText = string.Empty;
    private bool m_bChanged;
    private UILabel m_pobjLabel;
    private readonly List<GameObject> m_listLinks = new List<GameObject>();

    public string html
    {
        get { return m_strHtml; }
        set
        {
            m_strHtml = value ?? string.Empty;
            m_bChanged = true;
        }
    }

    public float Height
    {
        get
        {
            int n32Size = HtEngine.DefaultFontSize;
            int n32Lines = 0;
            foreach (string strLine in m_strText.Split('\n'))
            {
                float fWidth = 0;
                n32Lines++;
                foreach (char c in strLine)
                {
                    float fGlyph = c >= '\u2E80' ? n32Size : n32Size * 0.5f;
                    if (maxLineWidth > 0 && fWidth + fGlyph > maxLineWidth)
                    {
                        n32Lines++;
                        fWidth = 0;
                    }
                    fWidth += fGlyph;
                }
            }
            return n32Lines * n32Size;
        }
    }

    void Update()
    {
        if (m_bChanged)
        {
            Process();
        }
    }

    public void Process()
    {
        m_bChanged = false;
        if (m_pobjLabel == null)
        {
            m_pobjLabel = AddLabel("Text", string.Empty);
        }
        foreach (GameObject pobjLink in m_listLinks)
        {
            Destroy(pobjLink);
        }
        m_listLinks.Clear();

        StringBuilder sbText = new StringBuilder();
        StringBuilder sbLink = new StringBuilder();
        string strHref = null;
        Reader reader = new Reader(m_strHtml);
        while (!reader.IsEnd)
        {
            if (!reader.IsOnTag)
            {
                string strRun = reader.ReadText();
                sbText.Append(strRun);
                sbLink.Append(strRun);
                continue;
            }
            string strTag = reader.ReadTag();
            string strName = strTag.Split(' ', '/')[0].ToLowerInvariant();
            // Only br, closing p and a tags change the output here; any other tag is dropped, so
            // bold, italic, font and image markup stays plain text, whereas HTML Engine lays such
            // tags out as styled widgets.
            if (strName == "br" || strTag.ToLowerInvariant() == "/p")
            {
                sbText.Append('\n');
            }
            else if (strName == "a")
            {
                Match match = s_regexHref.Match(strTag);
                strHref = match.Success ? match.Groups[1].Value : string.Empty;
                sbLink.Length = 0;
            }
            else if (strTag.ToLowerInvariant() == "/a" && strHref != null)
            {
                // AddLabel puts each link label at the component's origin, over the text label,
                // not where the link's words fall in the laid-out lines as HTML Engine places
                // them.
                UILabel pobjLinkLabel = AddLabel("Link" + m_listLinks.Count, sbLink.ToString());
                pobjLinkLabel.gameObject.AddComponent<NGUILinkText>().linkText = strHref;
                pobjLinkLabel.gameObject.AddComponent<BoxCollider>();
                m_listLinks.Add(pobjLinkLabel.gameObject);
                strHref = null;
            }
        }

        m_strText = sbText.ToString().TrimEnd('\n');
        m_pobjLabel.text = m_strText;
        m_pobjLabel.color = m_FontColor;
    }

    private UILabel AddLabel(string strName, string strText)
    {
        GameObject pobjChild = new GameObject(strName);
        pobjChild.transform.parent = transform;
        pobjChild.transform.localPosition = Vector3.zero;
        pobjChild.transform.localScale = Vector3.one;
        UILabel pobjLabel = pobjChild.AddComponent<UILabel>();
        pobjLabel.text = strText;
        pobjLabel.color = m_FontColor;
        return pobjLabel;
    }
}
