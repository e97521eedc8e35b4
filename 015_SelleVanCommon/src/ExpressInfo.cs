using System;

namespace SelleVan.Common
{
    /// <summary>
    /// A span of a media file, in the native core's time units: where it starts and how long it lasts.
    /// Handed to the detection calls of <see cref="IExpressFunctions"/> and returned by them.
    /// </summary>
    public class ClipInfo
    {
        public long StartTime { get; set; }

        public long Duration { get; set; }
    }

    /// <summary>
    /// A disc drive the native core reports: its letter and its name.
    /// </summary>
    public class DeviceInfo
    {
        public char DriveLetter { get; set; }

        public string DeviceName { get; set; }
    }

    /// <summary>
    /// What the native core knows of a media file.
    /// </summary>
    public class ExtMediaInfo
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// A file the native core imported from a source.
    /// </summary>
    public class ImportFileInfo
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// Whether a menu item of the start page is enabled.
    /// </summary>
    public class MenuStatusInfo
    {
        public MenuItemID ID { get; set; }

        public bool Show { get; set; }

        public bool Enable { get; set; }
    }

    /// <summary>
    /// The movie options of a title.
    /// </summary>
    public class TitleOptions
    {
        public string MovieName { get; set; }

        public OptionsMovieType MovieType { get; set; }

        public OptionsFrameRate FrameRate { get; set; }

        public OptionsResolution Resolution { get; set; }

        public OptionsVideoMode VideoMode { get; set; }

        public OptionsAspectRatio AspectRatio { get; set; }

        public OptionsSampleRate SampleRate { get; set; }

        public OptionsAudioFormat AudioFormat { get; set; }
    }

    /// <summary>
    /// A title passed between the editor and the native core: its id, options and saved project stream.
    /// </summary>
    public class TitleLoadInfo
    {
        public int TitleId { get; set; }

        public TitleOptions Options { get; set; }

        public byte[] NVStream { get; set; }
    }
}
