/*
 * Shows a dialog that asks for a custom effect name and closes with a true result once the name is
 * accepted. The constructor keeps the effect type, id and base name. The OK handler combines these
 * with EffectName to build the effect file path and asks before overwriting an existing file. The
 * name box handlers drop typed filename-invalid characters and keep OK disabled while the text is
 * blank.
 */
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public partial class SaveCustomEffectDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        /// <summary>
        /// Registered without default metadata, so EffectName reads null until it is set.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("EffectName", typeof(string), typeof(SaveCustomEffectDlg));

        public SaveCustomEffectDlg( string caption, string textBlockOfName,  AssetType effectType, Guid effectId,string baseEffectName = "")
        {
            InitializeComponent();

            // Owning the main window keeps this dialog tied to it for stacking and minimizing.
            this.Owner = AppSolution.MainWindow;
            Title = caption;
            nameTextBlock.Text = textBlockOfName;
            EffectType = effectType;
            EffectId = effectId;
            BaseEffectName = baseEffectName;
        }
        
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var name = CustomEffectHelper.GetEffectPath(EffectType, EffectId, EffectName, BaseEffectName);

            if (System.IO.File.Exists(name))
            {
                if (MessageBox.Show(new StackPanel { Children = { new TextBlock { Text = Strings.OverwriteMyEffectMessage, TextWrapping = TextWrapping.Wrap } } },
                  Strings.EditingUIDialogSelleVan, MessageBoxButtons.Yes | MessageBoxButtons.No, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    // Returning without setting DialogResult leaves the dialog open so another
                    // name can be chosen.
                    return;
                }
            }
            // A true DialogResult tells the caller of ShowDialog that the name was accepted.
            this.DialogResult = true;
            this.Close();
        }
      
        private AssetType EffectType { get; set; }
        private Guid EffectId { get; set; }
        private string BaseEffectName { get; set; }

        public string EffectName
        {
            get { return (string)GetValue(EffectNameProperty); }
            set { SetValue(EffectNameProperty, value); }
        }
    

        private void EditableNameBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // A typed character from the invalid filename set, such as a backslash, is discarded
            // by marking the event handled.
            if (e.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                e.Handled = true;
                return;
            }
        }

        private void EditableNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty, so a name of three spaces keeps OK disabled.
            if (string.IsNullOrWhiteSpace((sender as TextBox).Text))
            {
                OKButton.IsEnabled = false;
            }
            else
            {
                OKButton.IsEnabled = true;
            }
        }
    }
}
