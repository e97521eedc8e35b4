/*
 * Dialog that collects a name, category, intro and outro durations and a package id for saving a
 * movie theme. It exposes all five as dependency properties for binding. The name box rejects
 * typed characters that are not allowed in file names.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Interop;



using SelleVan.Common;

using Ellemex.Framework.UXLibrary.Controls;
using VisionResources = SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for SaveMovieThemeDlg.xaml
    /// </summary>
    public partial class SaveMovieThemeDlg : ToolWindow
    {
        /// <summary>
        /// No metadata is given, so IntroDur and OutroDur start at 0 and the string properties
        /// start at null until the constructor sets them.
        /// </summary>
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.Register("ThemeName", typeof(System.String), typeof(SaveMovieThemeDlg));
        public static readonly DependencyProperty CategoryNameProperty = DependencyProperty.Register("CategoryName", typeof(System.String), typeof(SaveMovieThemeDlg));
        public static readonly DependencyProperty IntroDurProperty = DependencyProperty.Register("IntroDur", typeof(double), typeof(SaveMovieThemeDlg));
        public static readonly DependencyProperty OutroDurProperty = DependencyProperty.Register("OutroDur", typeof(double), typeof(SaveMovieThemeDlg));        
        public static readonly DependencyProperty PackageIdProperty = DependencyProperty.Register("PackageId", typeof(int), typeof(SaveMovieThemeDlg));

        public SaveMovieThemeDlg()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.Owner = AppSolution.MainWindow;
            this.Title = "Save Movie Theme";

            // Defaults shown when the dialog opens; callers can overwrite them before showing it.
            this.CategoryName = "Custom";
            this.ThemeName = "Custom-1";
            this.PackageId = 195;

        }

        /// <summary>
        /// the DialogResult is set to true
        /// and click button is the result
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is how a caller of ShowDialog tells a confirmed save
            // from any other way of closing.
            this.DialogResult = true;
            this.Close();
        }

                

        public String ThemeName
        {
            get { return (String)GetValue(ThemeNameProperty); }
            set { SetValue(ThemeNameProperty, value); }
        }

        public String CategoryName
        {
            get { return (String)GetValue(CategoryNameProperty); }
            set { SetValue(CategoryNameProperty, value); }
        }

        public double IntroDur
        {
            get { return (double)GetValue(IntroDurProperty); }
            set { SetValue(IntroDurProperty, value); }
        }

        public double OutroDur
        {
            get { return (double)GetValue(OutroDurProperty); }
            set { SetValue(OutroDurProperty, value); }
        }
        
        public int PackageId
        {
            get { return (int)GetValue(PackageIdProperty); }
            set { SetValue(PackageIdProperty, value); }
        }

        /// <summary>
        /// Checks each piece of typed text against the platform's invalid file name characters.
        /// Marking the event handled stops text that contains any of them from reaching the box.
        /// </summary>
        private void EditableNameBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                e.Handled = true;
                return;
            }
        }
    }
}
