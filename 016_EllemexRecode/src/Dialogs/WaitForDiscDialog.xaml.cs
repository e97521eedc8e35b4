/*
 * Tool window that waits for a disc. It exposes Recorder, RequiredDisc and CompilationSize as
 * dependency properties and binds to itself. Setting Recorder rewrites the window title from a
 * localized format string; the other two properties have no change callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Recorder;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Interaction logic for WaitForDiscDialog.xaml
    /// </summary>
    public partial class WaitForDiscDialog : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button btnCancel;

        /// <summary>
        /// Runs on every change of Recorder and formats the new value into the title. A change to
        /// null formats as empty text.
        /// </summary>
        public static readonly DependencyProperty RecorderProperty =
            DependencyProperty.Register("Recorder", typeof(string), typeof(WaitForDiscDialog), 
            new UIPropertyMetadata(
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    ((WaitForDiscDialog)d).Title = string.Format(StringLoader.Load("idsWaitForDiscDialogTitle"), e.NewValue);
                }));

        public static readonly DependencyProperty RequiredDiscProperty =
            DependencyProperty.Register("RequiredDisc", typeof(string), typeof(WaitForDiscDialog));

        /// <summary>
        /// The default must be 0L, because a metadata default has to match the registered long
        /// type; an int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty CompilationSizeProperty =
            DependencyProperty.Register("CompilationSize", typeof(long), typeof(WaitForDiscDialog), new UIPropertyMetadata(0L));

        public WaitForDiscDialog()
        {
            InitializeComponent();
            // With the window as its own DataContext, XAML bindings resolve directly against these
            // dependency properties.
            DataContext = this;
        }

        public string Recorder
        {
            get { return (string)GetValue( RecorderProperty ); }
            set { SetValue( RecorderProperty, ( value ) ); }
        }

        public string RequiredDisc
        {
            get { return (string)GetValue( RequiredDiscProperty ); }
            set { SetValue( RequiredDiscProperty, ( value ) ); }
        }

        public long CompilationSize
        {
            get { return (long)GetValue( CompilationSizeProperty ); }
            set { SetValue( CompilationSizeProperty, ( value ) ); }
        }
    }
}
