/*
 * Pairs a country name with its video sample format and produces the text shown for that country.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class CountryInfo
    {
        private SampleFormat _vFormat;

        public string Name { get; private set; }

        public SampleFormat VideoFormat
        {
            get { return _vFormat; }
        }

        public CountryInfo(string name, SampleFormat format)
        {
            this.Name = name;
            this._vFormat = format;
        }

        public override string ToString()
        {
            // Only PAL gets the PAL label; every other format, MPEG4 included, shows the NTSC
            // string, as in "Name [NTSC string]".
            return string.Format("{0} [{1}]", Name, 
                (_vFormat == SampleFormat.PAL ? TimelineSetting.PALString : TimelineSetting.NTSCString));
        }
    }
}
