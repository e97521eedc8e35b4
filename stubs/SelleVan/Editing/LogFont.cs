// Stand-in for the engine's LOGFONT record in version-1 text style files: face name, height, weight and the style flags.

namespace SelleVan.Editing.Serialization
{
    public struct LogFont
    {
        public string lfFaceName;
        public int lfHeight;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
    }
}
