// Stand-in for BMFont (NGUI 2.x): the glyphs of a bitmap font; the stand-in font has one for every printable character.
using System.Collections.Generic;

public class BMFont
{
    private Dictionary<int, BMGlyph> m_dicGlyphs = new Dictionary<int, BMGlyph>();

    public BMGlyph GetGlyph(int index)
    {
        if (index < 0 || index > char.MaxValue || char.IsControl((char)index))
        {
            return null;
        }
        BMGlyph glyph;
        if (!m_dicGlyphs.TryGetValue(index, out glyph))
        {
            glyph = new BMGlyph();
            glyph.index = index;
            m_dicGlyphs[index] = glyph;
        }
        return glyph;
    }
}
