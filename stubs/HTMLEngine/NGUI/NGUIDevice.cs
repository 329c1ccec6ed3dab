// Stand-in for HTMLEngine.NGUI.NGUIDevice (HTML Engine for NGUI): loads fonts from Resources/Fonts.
using System.Collections.Generic;
using UnityEngine;

namespace HTMLEngine.NGUI
{
    public class NGUIDevice
    {
        private readonly Dictionary<string, NGUIFont> m_dictFonts = new Dictionary<string, NGUIFont>();

        public NGUIFont LoadFont(string face, int size, bool bold, bool italic)
        {
            NGUIFont font;
            if (!m_dictFonts.TryGetValue(face, out font))
            {
                GameObject pobjFont = Resources.Load("Fonts/" + face) as GameObject;
                font = new NGUIFont(pobjFont.GetComponent<UIFont>());
                m_dictFonts[face] = font;
            }
            return font;
        }
    }
}
