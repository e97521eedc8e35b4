/*
 * Keeps all of Recode's settings as one tree of sub-option objects that XmlSerializer writes to
 * and reads from the XML file at FilePath. Load deserializes a fresh instance and passes it to
 * CopyFrom, which round-trips it through XML once more, replaces every sub-option object of this
 * instance and announces the change. Save creates the folder when needed and overwrites the file.
 * Load turns I/O and XML errors, and Save I/O and access errors, into a false result instead of an
 * exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The options of Recode, kept as XML in the user's application data folder.
    /// </summary>
    public class RecodeOptions : NotifyPropertyBase
    {
        /// <summary>
        /// Every public field and the GeneralOptions property are serialized; the initializers give
        /// the defaults that stay when a file lacks an element.
        /// </summary>
        public PathesOptions Pathes = new PathesOptions();
        public WarningsOptions Warnings = new WarningsOptions();
        public OutputOptions OutputOptions = new OutputOptions();
        public PerformanceOptions PerformanceOptions = new PerformanceOptions();
        public GeneralOptions GeneralOptions { get; set; } = new GeneralOptions();
        public ImportOptions ImportOptions = new ImportOptions();
        public DiscRippingOptions DiscRipping = new DiscRippingOptions();
        public MiscOptions Misc = new MiscOptions();
        public ViewPrefsOptions ViewPrefs = new ViewPrefsOptions();
        public PlaybackOptions Playback = new PlaybackOptions();
        public DevicesAndProfilesOptions DevicesAndProfilesOptions = new DevicesAndProfilesOptions();
        public DeviceProfileManager DeviceProfileManager = new DeviceProfileManager();
        public JobTypeOptions VideoJobs = new JobTypeOptions();
        public JobTypeOptions AudioJobs = new JobTypeOptions();
        public JobTypeOptions DiscJobs = new JobTypeOptions();

        /// <summary>
        /// Static, so shared by every instance; null until FilePath is first read or set.
        /// </summary>
        private static string _defaultFilePath;

        /// <summary>
        /// Where Load and Save keep the options; by default RecodeOptions.xml in the application
        /// data folder of Ellemex Recode.
        /// </summary>
        [XmlIgnore]
        public static string FilePath
        {
            get
            {
                // Built on first read, so a path set earlier wins; setting null brings the default
                // back.
                if (_defaultFilePath == null)
                {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ellemex", "Recode");
                    _defaultFilePath = Path.Combine(folder, "RecodeOptions.xml");
                }
                return _defaultFilePath;
            }
            set { _defaultFilePath = value; }
        }

        /// <summary>
        /// Reads the options; false (options unchanged) when there is no file or it can't be read.
        /// </summary>
        public bool Load()
        {
            if (!File.Exists(FilePath))
            {
                return false;
            }
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    // Reading into a new object and copying keeps this instance, so code that
                    // holds it sees the loaded values.
                    RecodeOptions loaded = (RecodeOptions)new XmlSerializer(typeof(RecodeOptions)).Deserialize(stream);
                    CopyFrom(loaded);
                }
                return true;
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer wraps malformed or mismatched XML in InvalidOperationException;
                // CopyFrom is not reached, so the values stay as they were.
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the options; false when the file can't be written.
        /// </summary>
        public bool Save()
        {
            try
            {
                // Empty for a bare file name, in which case no folder is made and the file goes to
                // the working directory.
                string folder = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (FileStream stream = File.Create(FilePath))
                {
                    new XmlSerializer(typeof(RecodeOptions)).Serialize(stream, this);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes over all values of the other options (a deep copy through XML).
        /// </summary>
        public void CopyFrom(RecodeOptions other)
        {
            // The XML round trip gives objects that share nothing with other; fields marked
            // XmlIgnore, such as the device manager's NewDevices, come back at their initial
            // values.
            XmlSerializer serializer = new XmlSerializer(typeof(RecodeOptions));
            RecodeOptions copy;
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, other);
                stream.Position = 0;
                copy = (RecodeOptions)serializer.Deserialize(stream);
            }
            // Whole sub-objects are replaced, so references to the old ones taken earlier no
            // longer belong to these options.
            Pathes = copy.Pathes;
            Warnings = copy.Warnings;
            OutputOptions = copy.OutputOptions;
            PerformanceOptions = copy.PerformanceOptions;
            GeneralOptions = copy.GeneralOptions;
            ImportOptions = copy.ImportOptions;
            DiscRipping = copy.DiscRipping;
            Misc = copy.Misc;
            ViewPrefs = copy.ViewPrefs;
            Playback = copy.Playback;
            DevicesAndProfilesOptions = copy.DevicesAndProfilesOptions;
            DeviceProfileManager = copy.DeviceProfileManager;
            VideoJobs = copy.VideoJobs;
            AudioJobs = copy.AudioJobs;
            DiscJobs = copy.DiscJobs;
            // An empty property name is the INotifyPropertyChanged way of saying every property
            // may have changed.
            ReportPropertyChanged(string.Empty);
        }
    }
}
