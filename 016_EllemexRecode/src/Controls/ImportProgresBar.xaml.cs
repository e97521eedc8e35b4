/*
 * Shows or hides an import progress overlay with fade animations, driven by the IsImporting
 * dependency property. Setting the property runs ImportProgressStateChanged through the metadata
 * callback. That method moves onto the control's dispatcher and either makes the control visible
 * and fades it in, or fades it out and collapses it when done. While loaded, the control
 * subscribes to PropertyChanged on a JobListVMBase data context, and it unsubscribes on unload.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Ellemex.Recode.Helper;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaction logic for ImportProgresBar.xaml
    /// </summary>
    public partial class ImportProgresBar
    {
        /// <summary>
        /// The change callback runs only when the value actually changes, so setting true again
        /// while already importing replays nothing; the default of false matches the collapsed
        /// starting state.
        /// </summary>
        public static readonly DependencyProperty IsImportingProperty = DependencyProperty.Register("IsImporting",
                                                                                                    typeof(bool),
                                                                                                    typeof(ImportProgresBar),
                                                                                                    new UIPropertyMetadata(false,
                                                                                                                           (d, e) =>
                                                                                                                           ((ImportProgresBar)d).
                                                                                                                               ImportProgressStateChanged()
                                                                                                        ));

        public ImportProgresBar()
        {
            InitializeComponent();
            // The control starts collapsed so nothing shows until IsImporting first becomes true.
            Visibility = Visibility.Collapsed;

            Loaded += ImportProgresBar_Loaded;
            Unloaded += ImportProgresBar_Unloaded;
        }

        void ImportProgresBar_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only a JobListVMBase data context gets a subscription; a null context or one of
            // another type is ignored.
            var vm = DataContext as JobListVMBase;

            if (vm != null)
            {
                // Detaching on unload keeps the view model from holding a reference to this
                // control after it leaves the visual tree.
                vm.PropertyChanged -= vm_PropertyChanged;
            }
        }

        void ImportProgresBar_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as JobListVMBase;

            if (vm != null)
            {
                vm.PropertyChanged += vm_PropertyChanged;
            }
        }

        void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void ImportProgressStateChanged()
        {
            // The dispatcher helper lets IsImporting be changed from a thread other than the
            // control's UI thread.
            DispatcherHelper.InvokeAccessAction(Dispatcher, () =>
                {
                    Storyboard sb = null;

                    if (IsImporting)
                    {
                        sb = FindResource("ImportProgressGridFadeIn") as Storyboard;

                        if (sb == null)
                            return;

                        // Visibility must be set before the fade-in starts, because a collapsed
                        // element would not show the animation.
                        Visibility = Visibility.Visible;

                        BeginStoryboard(sb);
                    }
                    else
                    {
                        sb = FindResource("ImportProgressGridFadeOut") as Storyboard;

                        if (sb == null)
                            return;

                        // Collapsing waits for the fade-out to finish, so the fade is seen before
                        // the control disappears.
                        sb.Completed += (s, e) => { Visibility = Visibility.Collapsed; };

                        BeginStoryboard(sb);
                    }
                });
        }

        public bool IsImporting
        {
            get { return (bool)GetValue(IsImportingProperty); }
            set { SetValue(IsImportingProperty, value); }
        }
    }
}
