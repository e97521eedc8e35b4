using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Interaction logic for FullScreenControlPanel.xaml
	/// </summary>
	public partial class  FullScreenControlPanel : UserControl
	{
		public FullScreenControlPanel()
		{
			// Creates the named buttons and the PlayerSlider declared in the XAML; they are null
			// until this runs.
			InitializeComponent();
		}



	}
}
