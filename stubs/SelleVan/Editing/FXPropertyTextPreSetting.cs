// Stand-in for the editing engine's FXPropertyTextPreSetting: a stored text style (XML serializable): its text property values,
// its font (FontInfo; version-1 files keep the font as LOGFONT fields in Font) and its thumbnail file.

namespace SelleVan.Editing.Serialization
{
    public class FXPropertyTextPreSetting
    {
        public FXPropertyTextPreSetting()
        {
            Version = 2;
        }

        public int Version { get; set; }

        public string Thumbnails { get; set; }

        public bool IsCustom { get; set; }

        public FXFontInfo FontInfo { get; set; }

        public LogFont Font { get; set; }

        public FXPropertyText Property { get; set; }
    }
}
