// Stand-in for UILabel (NGUI 2.x): a text widget; its printed size comes from the text, wrapped at lineWidth.
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    private UIFont m_pobjFont;
    [SerializeField] private string m_strText = "";
    public int lineWidth;
    public int maxLineCount;
    public bool supportEncoding = true;
    public bool enableGradient;

    public virtual string text
    {
        get { return m_strText; }
        set { m_strText = value ?? string.Empty; }
    }

    public UIFont font
    {
        // With no font set, this stub hands back UIFont.blank, whereas NGUI's UILabel returns
        // null.
        get
        {
            if (m_pobjFont == null)
            {
                m_pobjFont = UIFont.blank;
            }
            return m_pobjFont;
        }
        set { m_pobjFont = value; }
    }

    public string processedText
    {
        get
        {
            float fScale = transform.localScale.x;
            float fMaxWidth = (lineWidth > 0 && fScale > 0f) ? lineWidth / fScale : 0f;
            return font.WrapText(text, fMaxWidth, maxLineCount, supportEncoding);
        }
    }

    public override Vector2 relativeSize
    {
        get { return font.CalculatePrintedSize(processedText, supportEncoding, UIFont.SymbolStyle.None); }
    }

    // Replaces each character the font has no glyph for.
    public static string ReplaceIllegalChar(string text, char replacement, UIFont font)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        StringBuilder sb = new StringBuilder(text);
        for (int i = 0; i < sb.Length; ++i)
        {
            if (!char.IsWhiteSpace(sb[i]) && font.bmFont.GetGlyph(sb[i]) == null)
            {
                sb[i] = replacement;
            }
        }
        return sb.ToString();
    }
}
