// Stand-in for HTMLEngine.NGUI.NGUIFont (HTML Engine for NGUI): a loaded font and its NGUI UIFont.
namespace HTMLEngine.NGUI
{
    public class NGUIFont
    {
        public readonly UIFont uiFont;

        public NGUIFont(UIFont font)
        {
            uiFont = font;
        }
    }
}
