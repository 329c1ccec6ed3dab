// Stand-in for BMGlyph (NGUI 2.x): one character of a bitmap font.
public class BMGlyph
{
    public int index;
}
