using System;
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using Ellemex.Framework.UXLibrary.Dialogs;
using MITETOR.StringResources;
using MITETOR.WebCommunity.Core;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für MainExportView.xaml
  /// </summary>
  public partial class MainExportView : Ellemex.Framework.UXLibrary.Controls.ToolWindow, IWindow
  {
    public MainExportView()
    {
      InitializeComponent();

      Title = Strings.IDS_EXPORT_TITLE;

      // Only the Closed handler below clears IsOpen; nothing sets it true again.
      IsOpen = true;

      //register property changes
      Closed += (sender, e) => IsOpen = false;

      PredefinedButtons = new PredefinedButtonId[] { PredefinedButtonId.CloseId };
    }

    #region IMainWindow
    /// <summary>
    /// Gets a value indicating whether this <see cref="MainExportView"/> is open.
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
        // An IWindow that is not a WPF Window clears the owner rather than setting it.
        base.Owner = value as Window;
      }
    }

    #endregion

    private void MediaExportView_Loaded(object sender, RoutedEventArgs e)
    {
      if (DataContext == null) return;
      // Lifecycle calls reach the DataContext only if it implements IViewModel; any other
      // DataContext is ignored.
      if (DataContext is IViewModel)
      {
        ((IViewModel)DataContext).ViewDidLoad();
      }
    }

    private void MediaExportView_Closed(object sender, EventArgs e)
    {

      if (DataContext == null) return;
      if (DataContext is IViewModel)
      {
        ((IViewModel)DataContext).ViewDidClose();
      }

    }
  }
}
