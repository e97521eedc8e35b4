using System.Windows;
using Microsoft.Win32;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Lets the user pick what to import (files or a disc drive) and hands it to the home view
    /// model's import, which scans it and sends it to the matching job list.
    /// </summary>
    public static class ImportHelper
    {
        public static void ImportVideo(AddingStrategy addingStrategy)
        {
            ImportFiles(MediaSourceType.Video, StringLoader.Load("idsVideoFileFilter"), addingStrategy);
        }

        public static void ImportAudio(AddingStrategy addingStrategy)
        {
            ImportFiles(MediaSourceType.Audio, StringLoader.Load("idsAudioFileFilter"), addingStrategy);
        }

        /// <summary>
        /// Asks for the optical drive and imports the disc in it.
        /// </summary>
        public static void ImportDisc(MediaSourceType discType)
        {
            SelectOpticalDiscDlg dlg = new SelectOpticalDiscDlg(discType == MediaSourceType.DVD ? MediaSourceType.Disc : MediaSourceType.BluRay);
            dlg.ShowDialog();
            if (!string.IsNullOrEmpty(dlg.Result))
            {
                Locator.Instance.HomeVM.ImportMedia(discType, new[] { dlg.Result });
            }
        }

        private static void ImportFiles(MediaSourceType mediaType, string filter, AddingStrategy addingStrategy)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            try
            {
                dlg.Filter = filter;
            }
            catch (System.ArgumentException)
            {
                dlg.Filter = string.Empty;
            }
            if (dlg.ShowDialog(Application.Current.MainWindow) == true)
            {
                Locator.Instance.HomeVM.ImportMedia(mediaType, dlg.FileNames, addingStrategy);
            }
        }
    }
}
