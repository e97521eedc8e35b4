/*
 * Plain value types for media settings: a trim window over time, four crop edge offsets, a
 * resolution, a description attribute keyed for translation, and command-line switch strings.
 * IMediaItem exposes the trim and crop types as properties that other code sets and reads back.
 */
using System;
using System.ComponentModel;

namespace Ellemex.Recode.CommonContracts
{
    public class TrimRange
    {
        public TimeSpan Start = TimeSpan.Zero;
        /// <summary>
        /// An End of -1 tick means no end is set; together with a Start of zero it marks an
        /// untrimmed range, which IsEmpty tests.
        /// </summary>
        public TimeSpan End = TimeSpan.FromTicks(-1L);

        public override String ToString()
        {
            return String.Format("Start: {0}, End: {1}", Start, End);
        }

        public bool IsEmpty()
        {
            return Start == TimeSpan.Zero && End == TimeSpan.FromTicks(-1L);
        }

        /// <summary>
        /// duration is read as milliseconds, at 10000 ticks each. With no End set, 90000 ms and a
        /// 10 s Start give 80 s. With End set, duration is ignored.
        /// </summary>
        public TimeSpan GetTrimmedDuration(long duration)
        {
            if (End != TimeSpan.FromTicks(-1L))
            {
                return End - Start;
            }
            return new TimeSpan(duration * 10000L) - Start;
        }
    }

    public class CropRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public CropRect()
        {
            Left = 0;
            Top = 0;
            Right = 0;
            Bottom = 0;
        }

        public CropRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// A null reference leaves all four edges at zero, so the copy reports IsEmpty.
        /// </summary>
        public CropRect(CropRect reference)
        {
            if (reference != null)
            {
                Left = reference.Left;
                Top = reference.Top;
                Right = reference.Right;
                Bottom = reference.Bottom;
            }
        }

        public bool IsEmpty
        {
            get { return Left == 0 && Top == 0 && Right == 0 && Bottom == 0; }
        }
    }

    [Serializable]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// The resource key becomes the base Description, so reading Description gives the key.
        /// Translated text is held separately in LocalizedDescription.
        /// </summary>
        public LocalizableDescriptionAttribute(String resourceKey) : base(resourceKey)
        {
        }

        public String LocalizedDescription { get; set; }
    }

    public class Resolution
    {
        public Resolution(int horizontal, int vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public int Horizontal { get; set; }
        public int Vertical { get; set; }

        /// <summary>
        /// Formats as "1920 x 1080".
        /// </summary>
        public override String ToString()
        {
            return String.Format("{0} x {1}", Horizontal, Vertical);
        }
    }

    public static class CommandLineParameter
    {
        /// <summary>
        /// Command-line switch strings, each including its leading slash.
        /// </summary>
        public const String LogParameter = "/log";
        public const String AutomationParameter = "/automation";
        public const String KwikImportFileParameter = "/importmedialist";
        public const String EllemexLaunchImportFileParameter = "/nerolaunchimportfile";
    }
}
