/*
 * Asks whether to import the named file and reports the answer through CanImport. If the
 * never-show-again box is ticked, Yes stores ImportUnsupportedAudioOption 1 and No stores 2 in the
 * editing configuration, which is saved at once.
 */
using System.Windows;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
  public partial class AskImportVideoFileDialog : Ellemex.Framework.UXLibrary.Controls.ToolWindow
  {
    public AskImportVideoFileDialog(string fileName)
    {
      InitializeComponent();
      // The box starts unticked, so a choice is saved only if the user ticks it.
      RememberMySettings = false;
      txtHeader.Text = Strings.GetString("idsCheckImportHeader").Replace("[FILE_NAME]", fileName);
      Owner = Application.Current.MainWindow;	  
    }

    public bool CanImport { get; private set; }

    public bool RememberMySettings
    {
      get { return cbNeverShowMeAgain.IsChecked.Value; }
      set { cbNeverShowMeAgain.IsChecked = value; }
    }

    private void btnYes_Click(object sender, RoutedEventArgs e)
    {
      if (RememberMySettings)
      {
        AppSolution.Configuration.Editing.ImportUnsupportedAudioOption = 1;
        AppSolution.Configuration.Save();
      }
      CanImport = true;
    }

    private void btnNo_Click(object sender, RoutedEventArgs e)
    {
      if (RememberMySettings)
      {
        AppSolution.Configuration.Editing.ImportUnsupportedAudioOption = 2;
        AppSolution.Configuration.Save();
      }
      CanImport = false;
    }    
  }
}
