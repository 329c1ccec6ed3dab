// Stand-in for HTMLEngine.HtEngine (HTML Engine for NGUI): the engine's defaults and its NGUI device.
using HTMLEngine.NGUI;

namespace HTMLEngine
{
    public static class HtEngine
    {
        public const string DefaultFontFace = "Font_msyh";
        public const int DefaultFontSize = 20;

        private static readonly NGUIDevice s_pobjDevice = new NGUIDevice();

        public static NGUIDevice Device
        {
            get { return s_pobjDevice; }
        }
    }
}
