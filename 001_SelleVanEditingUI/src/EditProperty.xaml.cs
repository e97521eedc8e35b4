/*
 * Code-behind for a control that shows the effect, text and transition lists in tree views and
 * forwards each template's Loaded and Unloaded events to commands on that template's view model.
 * The constructor binds each list by path against the inherited data context. The two
 * custom-effect lists also bind attached drag handlers. When a template element loads or unloads,
 * GetTemplateCommand picks the matching command from either an item or a property view model, and
 * the element itself is passed as the command parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public partial class EditProperty : UserControl
    {
        public EditProperty()
        {
            InitializeComponent();

            // The lists of the PropertyManager (the DataContext), one tree view each; the custom
            // effect lists take the PropertyManager's drag and drop handlers.
            AudioBaseEffectItems.SetBinding(ItemsControl.ItemsSourceProperty, "AudioBaseEffects");
            TextItems.SetBinding(ItemsControl.ItemsSourceProperty, "Texts");
            OtherBaseEffectItems.SetBinding(ItemsControl.ItemsSourceProperty, "OtherBaseEffects");
            OtherCustomEffectItems.SetBinding(ItemsControl.ItemsSourceProperty, "OtherCustomEffects");
            // The drop and drag-begin attached properties bind to the same source path, so one
            // handler object serves both ends of a drag within this list.
            OtherCustomEffectItems.SetBinding(DragDropHelper.DragDropHandlerProperty, "OtherCustomEffectDragDrop");
            OtherCustomEffectItems.SetBinding(DragBeginHelper.DragBeginHandlerProperty, "OtherCustomEffectDragDrop");
            AudioCustomEffectItems.SetBinding(ItemsControl.ItemsSourceProperty, "AudioCustomEffects");
            AudioCustomEffectItems.SetBinding(DragDropHelper.DragDropHandlerProperty, "AudioCustomEffectDragDrop");
            AudioCustomEffectItems.SetBinding(DragBeginHelper.DragBeginHandlerProperty, "AudioCustomEffectDragDrop");
            TransitionItems.SetBinding(ItemsControl.ItemsSourceProperty, "Transitions");
        }

        /// <summary>
        /// A panel item or property row hands its template root to its view model's LoadedCommand,
        /// which looks up the named elements there.
        /// </summary>
        private void PropertyTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            ICommand command = GetTemplateCommand(sender, true);
            if (command != null)
            {
                command.Execute(sender);
            }
        }

        /// <summary>
        /// Mirrors PropertyTemplate_Loaded but picks UnLoadedCommand, and passes the same element
        /// whose template is going away.
        /// </summary>
        private void PropertyTemplate_Unloaded(object sender, RoutedEventArgs e)
        {
            ICommand command = GetTemplateCommand(sender, false);
            if (command != null)
            {
                command.Execute(sender);
            }
        }

        /// <summary>
        /// The sender is cast directly to FrameworkElement, so an event from anything else throws.
        /// Item view models are checked before property view models. A data context of neither
        /// type, including null, yields null, and the caller then does nothing.
        /// </summary>
        private static ICommand GetTemplateCommand(object sender, bool loaded)
        {
            object dataContext = ((FrameworkElement)sender).DataContext;
            PropertyItemBaseViewModel item = dataContext as PropertyItemBaseViewModel;
            if (item != null)
            {
                return loaded ? item.LoadedCommand : item.UnLoadedCommand;
            }
            PropertyBaseViewModel property = dataContext as PropertyBaseViewModel;
            if (property != null)
            {
                return loaded ? property.LoadedCommand : property.UnLoadedCommand;
            }
            return null;
        }
    }
}
