// Stand-in for the engine's job: what to transcode (source, media), with which device and profile, to where, and its state.
using System.Collections.Generic;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.JobManager
{
    public class RecodeJob
    {
        public RecodeJob()
        {
            GUID = System.Guid.NewGuid().ToString();
            BaseProfile = new RecodeBaseProfile();
            State = RecodeJobState.New;
            Copies = 1;
            ItemSelection = new Dictionary<string, bool>();
            TargetPath = string.Empty;
        }

        /// <summary>Which items of the media source are chosen, by unique id.</summary>
        public Dictionary<string, bool> ItemSelection { get; private set; }

        public string GUID { get; set; }
        private string _title;

        /// <summary>The job's title: the one set, else the name of its source without extension.</summary>
        public string Title
        {
            get { return string.IsNullOrEmpty(_title) && !string.IsNullOrEmpty(MediaSourcePath) ? System.IO.Path.GetFileNameWithoutExtension(MediaSourcePath.TrimEnd('\\', '/')) : _title; }
            set { _title = value; }
        }

        public RecodeJobType JobType { get; set; }
        public MediaSourceType MediaType { get; set; }
        public string MediaSourcePath { get; set; }
        public string UniqueMediaID { get; set; }
        public IMediaSource MediaSource { get; set; }
        public IEncoderContainer Encoder { get; set; }
        public RecodeDevice Device { get; set; }
        public RecodeBaseProfile BaseProfile { get; set; }
        public string TargetPath { get; set; }
        public string CleanUpTargetPath { get; set; }
        public string[] ProducedFiles { get; set; }
        public RecodeJobState State { get; set; }
        public int Copies { get; set; }
        public int RecorderSpeed { get; set; }
        public string RecoderID { get; set; }
        public bool IsMergingFiles { get; set; }

        public bool OutputIsDVD
        {
            get { return BaseProfile != null && BaseProfile.VideoFormatID.ID == VideoEncoding.Dvd; }
        }

        /// <summary>No recorder is present without the engine.</summary>
        public bool IsRecorderAvailable
        {
            get { return false; }
        }

        /// <summary>Burning needs a recorder, which is absent.</summary>
        public bool IsBurnToDiscAvailable
        {
            get { return IsRecorderAvailable; }
        }

        /// <summary>
        /// Takes over the values of the other job (the profile as a copy).
        /// </summary>
        public void CopyFrom(RecodeJob other)
        {
            if (other == null)
            {
                return;
            }
            GUID = other.GUID;
            Title = other.Title;
            JobType = other.JobType;
            MediaType = other.MediaType;
            MediaSourcePath = other.MediaSourcePath;
            UniqueMediaID = other.UniqueMediaID;
            MediaSource = other.MediaSource;
            Encoder = other.Encoder;
            Device = other.Device;
            if (other.BaseProfile != null)
            {
                BaseProfile = new RecodeBaseProfile();
                BaseProfile.CopyFrom(other.BaseProfile);
            }
            TargetPath = other.TargetPath;
            CleanUpTargetPath = other.CleanUpTargetPath;
            ProducedFiles = other.ProducedFiles;
            State = other.State;
            Copies = other.Copies;
            RecorderSpeed = other.RecorderSpeed;
            RecoderID = other.RecoderID;
            IsMergingFiles = other.IsMergingFiles;
            ItemSelection = new Dictionary<string, bool>(other.ItemSelection);
        }
    }
}
