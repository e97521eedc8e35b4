/*
 * Dialog that collects the audio track, the recognition language and an optional translation
 * language for speech recognition; the caller reads the choices through the Selected properties
 * after a true DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using NVResources = SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// One entry in the audio track list: DisplayName is shown, and Track carries an object of the
    /// caller's choosing.
    /// </summary>
    public class SpeechAudioTrackOption
    {
        public string DisplayName { get; set; }
        public object Track { get; set; }
    }

    public partial class SpeechRecognitionDlg : ToolWindow
    {
        public SpeechRecognitionDlg(List<SpeechAudioTrackOption> audioTracks)
        {
            InitializeComponent();

            Owner = AppSolution.MainWindow;

            AudioTrackCombo.ItemsSource = audioTracks;
            if (audioTracks != null && audioTracks.Count > 0)
                AudioTrackCombo.SelectedIndex = 0;

            // The first subtitle language is the automatic-detection entry, so detection is the
            // default.
            LanguageCombo.ItemsSource = SpeechRecognitionLanguages.GetSubtitleLanguages();
            LanguageCombo.SelectedIndex = 0;

            var translateLangs = SpeechRecognitionLanguages.GetTranslateLanguages();
            TranslateLanguageCombo.ItemsSource = translateLangs;
            // English is preselected for translation; if no en-US entry exists, the first language
            // is used.
            var defaultLang = translateLangs.FindIndex(l => l.Code == "en-US");
            TranslateLanguageCombo.SelectedIndex = defaultLang >= 0 ? defaultLang : 0;
        }

        public SpeechAudioTrackOption SelectedAudioTrack
        {
            get { return AudioTrackCombo.SelectedItem as SpeechAudioTrackOption; }
        }

        public SpeechLanguageOption SelectedLanguage
        {
            get { return LanguageCombo.SelectedItem as SpeechLanguageOption; }
        }

        public bool IsTranslationEnabled
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as off.
            get { return EnableTranslationCheck.IsChecked == true; }
        }

        public SpeechLanguageOption SelectedTranslateLanguage
        {
            get { return TranslateLanguageCombo.SelectedItem as SpeechLanguageOption; }
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // With no track selected, the click does nothing and the dialog stays open.
            if (SelectedAudioTrack == null)
            {
                return;
            }
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
