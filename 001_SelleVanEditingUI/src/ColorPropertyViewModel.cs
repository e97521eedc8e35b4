/*
 * Binds a colour effect property to a preset popup and a picker dialog. The model holds a
 * Win32-style colour integer that is converted to and from a WPF Color on each read and write.
 * Opening the dialog first calls RememberOriginalColors, which captures the current colour and
 * arms the first-write flags. The dialog's picking, picked and adjusting setters then preview
 * colours through SelectedColor without recording history. Apply restores the original colour and
 * then records one history entry for the chosen colour, and Cancel only restores the original.
 */
using System.Windows;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing;
using System.ComponentModel;
using SelleVan.NVResources;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
	public sealed class ColorPropertyViewModel : PropertyBaseViewModel
	{
		/// <summary>
		/// Parsed in order into _presetColors by the constructor; each entry must be a string
		/// ColorConverter accepts, or construction throws. The row comments group the entries seven
		/// at a time.
		/// </summary>
		List<string> colorStrings = new List<string>()
		{
			/*First Line*/
			"#FFFFFF", "#000000", "#F23030", "#0000FF", "#00E500", "#FFFF00", "#FF6600", 
			/*Second Line*/
			"#00CCCC", "#FF3385", "#B26B00", "#E5E5E5", "#666666", "#991F1F", "#000099",
			/*Third Line*/
			"#006600", "#997A00", "#993D00", "#336666", "#991F4F", "#593500", "#CCCCCC", 
			/*Fourth Line*/
			"#4B4C4D", "#CC2929", "#0000CC", "#009900", "#CCA300", "#CC5200", "#009999",
			/*Fifth Line*/
			"#CC296A", "#8C5400", "#B2B2B2", "#332E33", "#FF3333", "#3333FF", "#00CC00",
			/*Sixth Line*/
			"#FFE533", "#FFA640", "#00CCCC", "#FF3399", "#CCA329", "#999599", "#1A1A1A", 
			/*Seventh Line*/
			"#FF8080", "#8080FF", "#66FF66", "#FFFF66", "#FFB280", "#66FFDC", "#FF66CC", 
			/*Eighth Line*/
			"#E5B75C", "#808080", "#000000", "#FFCCCC", "#CCCCFF", "#99FF99", "#FFFFB2", 
			/*Ninth Line*/
			"#FFD9B2", "#99FFCC", "#FFB2E5", "#F2DA91"
		};

		List<SolidColorBrush> _presetColors = new List<SolidColorBrush>();
		bool _isPersetColorsPopUp;
		Color _pickingColor = Colors.Black;
		Color _pickedColor = Colors.Black;
		bool _isColorPicking = false;
		Color _originalSelectedColor = Colors.Black;
		/// <summary>
		/// True only inside the AdjustingColor setter, so reads of SelectedColor during that write
		/// return the remembered original colour.
		/// </summary>
		bool isShowPickingColor;
		Color _adjustingColor = Colors.Black;

		Color penPickingColor = Colors.Black;

		public ColorPropertyViewModel(FXPropertyColor property, TreeViewItemViewModel propertyEffectItem) 
			: base(property, propertyEffectItem)
		{
			// Builds one brush per string at construction; later edits to colorStrings do not
			// reach PresetColors.
			foreach (var color in colorStrings)
			{
				SolidColorBrush brush
							   = new SolidColorBrush(
							   (Color)ColorConverter.ConvertFromString(color));
				_presetColors.Add(brush);
			}
		}

		public Color SelectedColor
		{
			// Precedence: an adjusting write in progress shows the original colour, picking mode
			// shows the pen colour, and otherwise the model colour is converted from its integer
			// form.
			get {
				if ( isShowPickingColor)
				{
					return _originalSelectedColor;
				}
				if ( IsColorPicking )
				{
					return penPickingColor;
				}
				return ColorTranslator.TranslateWin32ColorToMediaColor((int)((FXPropertyColor)model).Value);
			}
			set
			{
				// Outside picking mode the model is written but no history entry is opened;
				// callers that need undo wrap the write in History.Start and Commit, as the
				// commands do.
				if (!IsColorPicking)
				{
					NotifyStartPropertyChange();
					((FXPropertyColor)model).Value = (uint)ColorTranslator.TranslateMediaColorToWin32Color(value);
					OnPropertyChanged("SelectedColor");
				}
				else
				{
					penPickingColor = value;
					OnPropertyChanged("SelectedColor");
				}
			}
		}

		public Color DefaultValue
		{
			get { return ColorTranslator.TranslateWin32ColorToMediaColor((int)((FXPropertyColor)model).DefaultValue); }
		}

		public List<SolidColorBrush> PresetColors
		{
			get { return _presetColors; }
			
		}

		public bool IsPersetColorsPopUp
		{
			get { return _isPersetColorsPopUp; }
			set 
			{
				_isPersetColorsPopUp = value; 
				OnPropertyChanged("IsPersetColorsPopUp");
			}
		}

		public Color PickingColor
		{
			private get { return _pickingColor; }
			set
			{
				_pickingColor = value;
				// After RememberOriginalColors, the first write is only stored and every later
				// write is applied. So if the dialog's bindings push a value as they attach, the
				// model keeps the original colour until the user changes it.
				if (isPickingColorSettingStart)
				{
					SelectedColor = _pickingColor;
				}
				else
				 isPickingColorSettingStart = true;
			}
		}
		public Color PickedColor
		{
			private get { return _pickedColor; }
			set
			{
				_pickedColor = value;
				if (isPickedColorSettingStart)
				{
					SelectedColor = _pickedColor;
				}
				else
					isPickedColorSettingStart = true;
			}
		}

		public bool IsColorPicking
		{
			private get { return _isColorPicking; }
			set
			{
				_isColorPicking = value;
				OnPropertyChanged("Value");
			}
		}

		public Color AdjustingColor
		{
			private get { return _adjustingColor; }
			set
			{
				_adjustingColor = value;
				// Raises the flag around the SelectedColor write so bound reads triggered by that
				// write see the original colour; the flag is cleared even on the first, ignored
				// write.
				isShowPickingColor = true;
				if (isAdjustingColorSettingStart)
				{
					SelectedColor = _adjustingColor;
				}
				else
					isAdjustingColorSettingStart = true;
				isShowPickingColor = false;
			}
		}

		protected override void PropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Runs the base handling first, then maps the model's "Value" to "SelectedColor" so
			// colour bindings refresh when the model changes from anywhere.
			base.PropertyPropertyChanged(sender, e);
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("SelectedColor");
					break;
			}
		}

		bool isPickingColorSettingStart = false;
		bool isPickedColorSettingStart = false;
		bool isAdjustingColorSettingStart = false;
		/// <summary>
		/// Must run before each dialog session: it snapshots the model colour used by ResetColor,
		/// and it re-arms the three first-write flags.
		/// </summary>
		internal void RememberOriginalColors()
		{
			_originalSelectedColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)((FXPropertyColor)model).Value);
			isPickingColorSettingStart = false;
			isPickedColorSettingStart = false;
			isAdjustingColorSettingStart = false;
		}

		/// <summary>
		/// Writes through SelectedColor, so in picking mode only the pen colour changes and the
		/// model is left alone.
		/// </summary>
		internal void ResetColor()
		{
			SelectedColor = _originalSelectedColor;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each read returns a new command object bound to this view model.
		/// </summary>
		public ICommand IColorSelectCommand
		{
			get
			{
				return new ColorSelectCommand(this);
			}
		}

		public ICommand IOpenColorPickerDialogCommand
		{
			get
			{
				return new OpenColorPickerDialogCommand(this);
			}
		}

		public ICommand IApplyColorCommand
		{
			get
			{
				return new ApplyColorCommand(this);
			}
		}

		public ICommand ICancelColorApplyCommand
		{
			get
			{
				return new CancelColorApplyCommand(this);
			}
		}

		#region Commands
		private class ApplyColorCommand : ViewModelCommandBase<ColorPropertyViewModel>
		{
			public ApplyColorCommand(ColorPropertyViewModel viewModel)
				: base(viewModel)
			{
			}

			public override void Execute(object parameter)
			{
				// The parameter must be a Color. The reset runs outside history, so the entry
				// opens with the model at its pre-dialog colour and undo returns there instead of
				// to the last preview.
				Color selectedColor = (Color)parameter;
				viewModel.ResetColor();
				viewModel.History.Start("ColorValue", viewModel.GetEffectPropertiesChangedAction(), true);
				viewModel.SelectedColor = selectedColor;
				viewModel.History.Commit();
			}
		}

		private class ColorSelectCommand : ViewModelCommandBase<ColorPropertyViewModel>
		{
			public ColorSelectCommand(ColorPropertyViewModel viewModel)
				: base(viewModel)
			{
			}

			public override void Execute(object parameter)
			{
				// The parameter must be one of the preset brushes; after the change is recorded
				// the popup is closed.
				SolidColorBrush selectedColor = (SolidColorBrush)parameter;
				viewModel.History.Start("ColorValue", viewModel.GetEffectPropertiesChangedAction(), true);
				viewModel.SelectedColor = selectedColor.Color;
				viewModel.History.Commit();
				viewModel.IsPersetColorsPopUp = false;
			}
		}

		private class OpenColorPickerDialogCommand : ViewModelCommandBase<ColorPropertyViewModel>
		{
			public OpenColorPickerDialogCommand(ColorPropertyViewModel viewModel)
				: base(viewModel)
			{
			}

			public override void Execute(object parameter)
			{
				var cpw = new ColorPickerWindow();
				// Must run before the dialog gets its data context, because the dialog's bindings
				// may write colours as soon as they attach.
				viewModel.RememberOriginalColors();
				cpw.DataContext = viewModel;
				cpw.ShowDialog();
			}
		}

		private class CancelColorApplyCommand : ViewModelCommandBase<ColorPropertyViewModel>
		{
			public CancelColorApplyCommand(ColorPropertyViewModel viewModel)
				: base(viewModel)
			{
			}

			public override void Execute(object parameter)
			{
				// Only restores the snapshot; the previews written during the dialog were never
				// recorded, so no history entry is made.
				viewModel.ResetColor();
			}
		}
		#endregion
	}
}
