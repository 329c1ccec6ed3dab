// Stand-in for UIFont (NGUI 2.x): a bitmap font holding every printable character; an ASCII character is half as wide
// as the font is high, any other one as wide. Sizes are in units of the font's height.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle
    {
        None,
        Uncolored,
        Colored,
    }

    private static readonly Regex s_regexColor = new Regex(@"\G(\[[0-9a-fA-F]{6}\]|\[-\])");
    private static UIFont s_pobjBlank;
    private BMFont m_pobjFont = new BMFont();

    internal static UIFont blank
    {
        get
        {
            if (s_pobjBlank == null)
            {
                GameObject go = new GameObject("Font");
                DontDestroyOnLoad(go);
                s_pobjBlank = go.AddComponent<UIFont>();
            }
            return s_pobjBlank;
        }
    }

    public BMFont bmFont
    {
        get { return m_pobjFont; }
    }

    /// <summary>
    /// symbolStyle is ignored because this stub has no symbols; NGUI's UIFont can draw character
    /// sequences as symbol sprites.
    /// </summary>
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string[] lines = text.Split('\n');
        float fWidth = 0f;
        foreach (string line in lines)
        {
            float fLine = 0f;
            for (int i = 0; i < line.Length; ++i)
            {
                int n32Code = CodeLength(line, i, encoding);
                if (n32Code > 0)
                {
                    i += n32Code - 1;
                    continue;
                }
                fLine += Advance(line[i]);
            }
            fWidth = Mathf.Max(fWidth, fLine);
        }
        return new Vector2(fWidth, lines.Length);
    }

    // Breaks the text into lines no wider than maxWidth (0: no limit) and keeps at most maxLineCount lines (0: all).
    internal string WrapText(string text, float maxWidth, int maxLineCount, bool encoding)
    {
        // Here a line breaks at whatever character would overflow; NGUI's WrapText breaks at the
        // last space where it can.
        StringBuilder sb = new StringBuilder();
        float fLine = 0f;
        int n32Lines = 1;
        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            int n32Code = CodeLength(text, i, encoding);
            if (n32Code > 0)
            {
                sb.Append(text, i, n32Code);
                i += n32Code - 1;
                continue;
            }
            if (c != '\n' && maxWidth > 0f && fLine > 0f && fLine + Advance(c) > maxWidth)
            {
                c = '\n';
                --i;
            }
            if (c == '\n')
            {
                if (maxLineCount > 0 && n32Lines == maxLineCount)
                {
                    break;
                }
                ++n32Lines;
                fLine = 0f;
            }
            else
            {
                fLine += Advance(c);
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    private static float Advance(char c)
    {
        return c < 128 ? 0.5f : 1f;
    }

    private static int CodeLength(string text, int index, bool encoding)
    {
        if (!encoding || text[index] != '[')
        {
            return 0;
        }
        Match match = s_regexColor.Match(text, index);
        return match.Success ? match.Length : 0;
    }
}
