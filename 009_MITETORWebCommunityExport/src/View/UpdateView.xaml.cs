using System;
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using Ellemex.Framework.UXLibrary.Dialogs;
using MITETOR.StringResources;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für UpdateView.xaml
  /// </summary>
  public partial class UpdateView : Ellemex.Framework.UXLibrary.Controls.ToolWindow, IWindow
  {
    /// <summary>
    /// Unlike MainExportView, this window sets no predefined buttons and forwards no view-model
    /// calls.
    /// </summary>
    public UpdateView()
    {
      InitializeComponent();

      Title = Strings.IDS_EXPORT_TITLE;

      // Only the Closed handler clears IsOpen; it never becomes true again.
      IsOpen = true;

      //register property changes
      Closed += (sender, e) => IsOpen = false;
    }

    #region IMainWindow

    /// <summary>
    /// Gets a value indicating whether this <see cref="UpdateView"/> is open.
    /// </summary>
    /// <value>
    ///   <c>true</c> if open; otherwise, <c>false</c>.
    /// </value>
    public Boolean IsOpen
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>
    /// The owner.
    /// </value>
    public IWindow Owner
    {
      get
      {
        // Null when the owner window does not implement IWindow.
        return base.Owner as IWindow;
      }
      set
      {
        // An IWindow that is not a WPF Window clears the owner.
        base.Owner = value as Window;
      }
    }
    #endregion
  }
}
