/*
 * A dialog that creates a subfolder under a given parent path. OK combines the parent with the
 * typed name and creates the directory, closing with a true DialogResult on success. Expected path
 * and I/O errors are shown in ErrorText instead, and the dialog stays open. Editing the name hides
 * the error and recomputes IsValidFolderName.
 */
using System;

using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Ellemex.Framework.Picker
{
    public partial class NewFolderDialog : UXLibrary.Controls.ToolWindow
    {
        private string _ParentFolder;
        public NewFolderDialog(string ParentFolder)
        {
            _ParentFolder = ParentFolder;
            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            Exception error = null;
            try
            {
                // Directory.CreateDirectory does not fail when the folder already exists, so an
                // existing name also closes the dialog successfully.
                var path = System.IO.Path.Combine(_ParentFolder, FolderName.Text);
                System.IO.Directory.CreateDirectory(path);
            }
            catch (ArgumentException ae) { error = ae; }
            catch (System.IO.DirectoryNotFoundException dnfe) { error = dnfe; }
            catch (System.IO.PathTooLongException ptle) { error = ptle; }
            catch (System.IO.IOException ioe) { error = ioe; }
            catch (UnauthorizedAccessException uae) { error = uae; }
            catch (NotSupportedException nse) { error = nse; }
            if (error == null) { this.DialogResult = true; this.Close(); }
            else
            {
                ErrorText.Text = error.Message;
                ErrorText.Visibility = Visibility.Visible;
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A dependency property, so XAML bindings can follow whether the entered name is usable.
        /// </summary>
        public static readonly DependencyProperty IsValidFolderNameProperty =
            DependencyProperty.Register("IsValidFolderName", typeof(bool), typeof(NewFolderDialog));

        public bool IsValidFolderName
        {
            get { return (bool)GetValue(IsValidFolderNameProperty); }
            set { SetValue(IsValidFolderNameProperty, value); }
        }

        private void FolderName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only emptiness is checked here; a name with invalid characters still counts as valid
            // and is rejected only when OnOK tries to create it.
            IsValidFolderName = FolderName.Text.Length > 0;
            ErrorText.Visibility = Visibility.Collapsed;
        }
    }
}
