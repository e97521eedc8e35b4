using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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

			// FullScreenPlayerWindow sets the preview view model as the bar's DataContext. The
			// buttons take the preview commands of the taskbar buttons (EditingToolBarManager).
			Stop.Command = PreviewCommands.StopCommand;
			PreviousEdit.Command = PreviewCommands.JumpToPreviousCutCommand;
			PreviousFrame.Command = PreviewCommands.SeekFrameCommand;
			PreviousFrame.CommandParameter = -1L;
			PlayPause.Command = PreviewCommands.PlayPauseCommand;
			NextFrame.Command = PreviewCommands.SeekFrameCommand;
			NextFrame.CommandParameter = 1L;
			NextEdit.Command = PreviewCommands.JumpToNextCutCommand;
			PlayerSlider.SetBinding(Slider.MaximumProperty, new Binding("TotalDuration") { Converter = new PlayerSliderMaximumConverter() });
			PlayerSlider.SetBinding(Slider.ValueProperty, new Binding("CurrentPlayPosition") { Mode = BindingMode.OneWay });
		}



	}
}
