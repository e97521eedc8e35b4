/*
 * Holds a frame rate with its sample format for display. Value rounds to two decimals, and
 * ToString adds the NTSC or PAL label.
 */
using System;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class VideoFrameRate
    {
        private double _value;

        public double Value
        {
            // Only the getter rounds, so 23.976 is stored as given and read back as 23.98.
            get { return Math.Round(_value, 2); }
            private set { _value = value; }
        }

        public SampleFormat Format { get; private set; }

        public VideoFrameRate(double value, SampleFormat format)
        {
            this._value = value;
            this.Format = format;
        }

        public override string ToString()
        {
            string str = string.Empty;
            switch (Format)
            {
                case SampleFormat.NTSC:
                    str = string.Format(" ({0})", TimelineSetting.NTSCString);
                    break;
                case SampleFormat.PAL:
                    str = string.Format(" ({0})", TimelineSetting.PALString);
                    break;
                default: break;
            }
            // Formats the unrounded field with at most two decimals. For example, 25 with PAL
            // gives "25 Fps (" plus the PAL string and ")", and other formats get no suffix.
            return string.Format("{0:#.##} Fps{1}", _value, str);
        }
    }
}
