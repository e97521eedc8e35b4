/*
 * Backs the video transcoding job list view. The constructor gives the view model the
 * FileJobTemplate resource. While the view is loaded, it listens for
 * LaunchInfoManager.LaunchInfoAdding and asks the user whether to import media sent from another
 * application. On yes, it closes open dialogs, switches to the target view and loads the launch
 * file.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Ellemex.Framework.UXLibrary.Dialogs;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.DragDrop;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Views
{
    ///<summary>
    /// Interaction logic for TranscodeVideoJobListView.xaml
    ///</summary>
    public partial class TranscodeVideoJobListView : UserControl
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal TranscodeVideoJobListView root;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Grid masterGrid;

        public TranscodeVideoJobListView()
        {
            // FindResource below needs the resources that InitializeComponent loads, so it must
            // run first.
            InitializeComponent();

            // The LaunchInfoAdding subscription is tied to Loaded and Unloaded, so the handler is
            // attached only while the view is in the tree.
            Loaded += new RoutedEventHandler(TranscodeVideoJobListView_Loaded);
            Unloaded += new RoutedEventHandler(TranscodeVideoJobListView_Unloaded);

            (DataContext as TranscodeFileJobListVM).JobTemplate = FindResource("FileJobTemplate") as DataTemplate;
        }

        void TranscodeVideoJobListView_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.LaunchInfoManager.Instance.LaunchInfoAdding += new LaunchInfoManager.LaunchInfoAddEventHandler(Instance_LaunchInfoAdding);
        }

        void TranscodeVideoJobListView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegate equality compares the
            // target and the method.
            Helper.LaunchInfoManager.Instance.LaunchInfoAdding -= new LaunchInfoManager.LaunchInfoAddEventHandler(Instance_LaunchInfoAdding);
        }

        void Instance_LaunchInfoAdding(object sender, LaunchInfoArgs e)
        {
            // Queued on the Dispatcher, because the prompt and navigation must run on the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() =>
                 {
                     if(e!=null)
                     {
                         // No is the default button, so accepting the import needs an explicit
                         // Yes.
                         bool isOk = RecodeMessageBox.ShowYesNo(StringLoader.Load("idsImportingFromOtherApp"), StringLoader.Load("idsImportingMediaFiles"), PredefinedButtonId.ButtonNo);
                         if (isOk)
                         {
                             // Kwik sources always go to video transcoding; other sources use the
                             // view mode read from the XML file, and "MainViewMode.Undefined"
                             // means nothing more is done.
                             string targetMode = e.SourceType == Helper.SourceType.FromKwik ? "MainViewMode.VideoTranscodingJobs" : Helper.LaunchInfoManager.Instance.GetViewModeFromXml(e.FilePath, "MainViewMode.Undefined");
                             if (targetMode != "MainViewMode.Undefined")
                             {
                                 LaunchInfoManager.CloseAllDialogs(App.Current.MainWindow);
                                 Locator.Instance.MasterVM.TrySelectView(targetMode);
                                 // Recode sources load the launch XML; any other source type is
                                 // parsed as a Kwik file list, with the path trimmed either way.
                                 if (e.SourceType == Helper.SourceType.FromRecode)
                                 {
                                     LaunchInfoManager.Instance.LoadLaunchInfoXml(e.FilePath.Trim());
                                 }
                                 else
                                 {
                                     LaunchInfoManager.Instance.ParseKwikFileList(e.FilePath.Trim());
                                 }
                             }
                         }
                     }

                 }));
        }
    }
}
