using System.Collections.Generic;
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Saves the current timeline as a movie template: the timeline view gathers the placeholder
    /// item and the media files the timeline uses and hands them over; the dialog takes the name.
    /// </summary>
    public partial class SaveTemplateDialog : ToolWindow
    {
        private readonly Timeline _timeline;
        private readonly TimelineViewModel _timelineViewModel;
        private readonly VisualItem _placeholderItem;
        private readonly ISet<string> _timelineFiles;
        private readonly double _placeholderAspectRatio;
        private readonly ISet<string> _allMediaFiles;

        public SaveTemplateDialog(Timeline timeline, TimelineViewModel timelineViewModel, VisualItem placeholderItem,
            ISet<string> timelineFiles, double placeholderAspectRatio, int videoFiles, int pictureFiles, int audioFiles,
            ISet<string> allMediaFiles)
        {
            InitializeComponent();
            _timeline = timeline;
            _timelineViewModel = timelineViewModel;
            _placeholderItem = placeholderItem;
            _timelineFiles = timelineFiles;
            _placeholderAspectRatio = placeholderAspectRatio;
            _allMediaFiles = allMediaFiles;
            VideoFiles = videoFiles;
            PictureFiles = pictureFiles;
            AudioFiles = audioFiles;
            FileCountText.Text = string.Format("{0} / {1} / {2}", videoFiles, pictureFiles, audioFiles);
        }

        public int VideoFiles { get; private set; }

        public int PictureFiles { get; private set; }

        public int AudioFiles { get; private set; }

        public string TemplateName { get; private set; }

        private readonly HashSet<string> _replacedFiles = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _replacedAudioFiles = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The timeline's files the user ticked in the dialog's media list: in the saved template their clips
        /// become placeholders for the user's own media.
        /// </summary>
        public ICollection<string> ReplacedFiles
        {
            get { return _replacedFiles; }
        }

        /// <summary>
        /// The ticked slideshows and titles: their sound becomes the template's replaceable audio.
        /// </summary>
        public ICollection<string> ReplacedAudioFiles
        {
            get { return _replacedAudioFiles; }
        }

        /// <summary>
        /// Ticks (or, ticked again, unticks) a clip file of the timeline; with <paramref name="isReplaceable"/> false
        /// the file is only unticked. Files the timeline does not use are ignored.
        /// </summary>
        public void ReplaceSingleItem(string fullName, bool isReplaceable)
        {
            if (!IsTimelineFile(fullName))
            {
                return;
            }
            if (!isReplaceable || !_replacedFiles.Add(fullName))
            {
                _replacedFiles.Remove(fullName);
            }
            UpdateFileCountText();
        }

        /// <summary>
        /// Ticks (or unticks) a slideshow or title file whose audio the template replaces.
        /// </summary>
        public void ReplaceAudioItem(string fullName)
        {
            if (!IsTimelineFile(fullName))
            {
                return;
            }
            if (!_replacedAudioFiles.Add(fullName))
            {
                _replacedAudioFiles.Remove(fullName);
            }
            UpdateFileCountText();
        }

        private bool IsTimelineFile(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return false;
            }
            return (_timelineFiles != null && _timelineFiles.Contains(fullName)) || (_allMediaFiles != null && _allMediaFiles.Contains(fullName));
        }

        private void UpdateFileCountText()
        {
            FileCountText.Text = string.Format("{0} / {1} / {2} ({3})", VideoFiles, PictureFiles, AudioFiles, _replacedFiles.Count + _replacedAudioFiles.Count);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            string name = TemplateNameBox.Text == null ? string.Empty : TemplateNameBox.Text.Trim();
            if (name.Length == 0)
            {
                TemplateNameBox.Focus();
                return;
            }

            TemplateName = name;
            DialogResult = true;
        }
    }
}
