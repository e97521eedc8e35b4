/*
 * Code-behind for the editing view, which builds its side panels in code, turns plain key presses
 * into preview, timeline and general commands, and handles a few clicks in the markup. The
 * constructor sets the view model as DataContext first, and the child panels take their own models
 * from it. The effects panel holds the property panel. Each panel's Loaded and Unloaded events run
 * its view model's commands, with the panel itself as the parameter. The two preview handlers see
 * mouse and key input before child controls do, so they can move focus away from a text box and
 * catch shortcut keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Interface;

namespace SelleVan.EditingUI
{
    public partial class Edit
    {
        public Edit(EditViewModel viewModel)
        {
            DataContext = viewModel;
            // Bindings made by InitializeComponent find the view model at once, because
            // DataContext is already set here.
            InitializeComponent();

            // The effects panel (the EditEffect its palette model expects) with the property panel
            // (the element PropertyManager finds its tree views in) under it.
            EditProperty property = new EditProperty { DataContext = viewModel.PropertyViewModel };
            // Loaded and Unloaded can fire more than once as a panel leaves and re-enters the
            // visual tree, so these commands may run repeatedly over the panel's lifetime.
            property.Loaded += delegate { viewModel.PropertyViewModel.LoadedCommand.Execute(property); };
            property.Unloaded += delegate { viewModel.PropertyViewModel.UnLoadedCommand.Execute(property); };
            EditEffect effect = new EditEffect { DataContext = viewModel.EffectPaletteViewModel, PropertyContent = property };
            effect.Loaded += delegate { viewModel.EffectPaletteViewModel.LoadedCommand.Execute(effect); };
            effect.Unloaded += delegate { viewModel.EffectPaletteViewModel.UnLoadedCommand.Execute(effect); };
            EditEffectCtrl.Content = effect;

            // The media library panel over the library model each movie load makes; its drag
            // adorners are laid over this view.
            EditMediaData media = new EditMediaData();
            // The binding path is resolved against the DataContext this panel inherits, so the
            // panel follows the view model's MediaDataViewModel property rather than holding one
            // fixed model.
            media.SetBinding(DataContextProperty, "MediaDataViewModel");
            // Every new non-null model gets this panel as its View, so a model made by a later
            // load is tied to the panel too; a null DataContext is skipped.
            media.DataContextChanged += delegate { if (media.DataContext != null) ((MediaDataViewModel)media.DataContext).View = media; };
            EditMediaDataCtrl.Content = media;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The base handler runs first, and the event is never marked handled here, so the
            // click still reaches the element under the mouse.
            base.OnPreviewMouseLeftButtonDown(e);

            // Nothing happens unless keyboard focus is in a TextBox.
            var textBox = Keyboard.FocusedElement as TextBox;
            if (textBox != null)
            {
                var mousePoint = e.GetPosition(textBox);
                // The bounds are inclusive and use the text box's own coordinates: with a 200 by
                // 24 box, (200, 24) counts as inside, while (210, 10) fails X <= ActualWidth and
                // counts as outside.
                if (mousePoint.X >= 0 && mousePoint.X <= textBox.ActualWidth && mousePoint.Y >= 0 && mousePoint.Y <= textBox.ActualHeight)
                {
                    // Click on TextBox. Do nothing.
                    return;
                }

                // Click outside.
                FocusManager.SetFocusedElement(e.Source as DependencyObject, e.OriginalSource as IInputElement);
                // Focus moves to the element that raised the event, which takes it out of the text
                // box.
                Keyboard.Focus(e.Source as IInputElement);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Shortcuts are ignored while EditingSolution reports any status other than None.
            if (EditingSolution.CurrentStatus != EditingStatus.None)
            {
                return;
            }

            // Keys typed into a text box are left for the text box.
            if (Keyboard.FocusedElement is TextBox)
            {
                return;
            }

            // Any modifier, such as Ctrl, Shift or Alt, turns off every shortcut below, so
            // combinations like Ctrl+C pass through untouched.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            // No shortcuts run while the left mouse button is held down.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            switch (e.Key)
            {
                // Key.Next is Page Down and Key.Prior is Page Up.
                case Key.Next:
                    {
                        if (PreviewCommands.JumpToNextCutCommand.CanExecute(null))
                        {
                            PreviewCommands.JumpToNextCutCommand.Execute(null);
                        }
                        break;
                    }
                case Key.Prior:
                    {
                        if (PreviewCommands.JumpToPreviousCutCommand.CanExecute(null))
                        {
                            PreviewCommands.JumpToPreviousCutCommand.Execute(null);
                        }
                        break;
                    }
                case Key.Home:
                    {
                        if (PreviewCommands.JumpToFirstFrameCommand.CanExecute(null))
                        {
                            PreviewCommands.JumpToFirstFrameCommand.Execute(null);
                        }
                        break;
                    }
                case Key.End:
                    {
                        if (PreviewCommands.JumpToLastFrameCommand.CanExecute(null))
                        {
                            PreviewCommands.JumpToLastFrameCommand.Execute(null);
                        }
                        break;
                    }
                // Enter issues Stop and then Play, each only if CanExecute allows it, while Space
                // below uses the single toggle command.
                case Key.Return:
                    {
                        if (PreviewCommands.StopCommand.CanExecute(null))
                        {
                            PreviewCommands.StopCommand.Execute(null);
                        }
                        if (PreviewCommands.PlayCommand.CanExecute(null))
                        {
                            PreviewCommands.PlayCommand.Execute(null);
                        }
                        break;
                    }
                case Key.Space:
                    {
                        if (PreviewCommands.PlayPauseCommand.CanExecute(null))
                        {
                            PreviewCommands.PlayPauseCommand.Execute(null);
                        }
                        break;
                    }
                case Key.C:
                    {
                        // The timeline tool keys C, S, R, V, H, I, O and M do nothing in the easy
                        // mode view.
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectCutterCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectCutterCommand.Execute(null);
                        }
                        break;
                    }
                case Key.S:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectSlipCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectSlipCommand.Execute(null);
                        }
                        break;
                    }
                case Key.R:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectRollCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectRollCommand.Execute(null);
                        }
                        break;
                    }
                case Key.V:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectStandardToolCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectStandardToolCommand.Execute(null);
                        }
                        break;
                    }
                case Key.H:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectRectangularMarqueeCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectRectangularMarqueeCommand.Execute(null);
                        }
                        break;
                    }
                case Key.I:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SetMarkInCommand.CanExecute(null))
                        {
                            TimelineCommands.SetMarkInCommand.Execute(null);
                        }
                        break;
                    }
                case Key.O:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SetMarkOutCommand.CanExecute(null))
                        {
                            TimelineCommands.SetMarkOutCommand.Execute(null);
                        }
                        break;
                    }
                case Key.M:
                    {
                        if (!(DataContext as EditViewModel).IsEasyModeView &&
                            TimelineCommands.SelectMagnetCommand.CanExecute(null))
                        {
                            TimelineCommands.SelectMagnetCommand.Execute(null);
                        }
                        break;
                    }

                // N opens narration in both easy and expert views.
                case Key.N:
                {
                    if (GeneralCommands.OpenNarrationCommand.CanExecute(null))
                    {
                        GeneralCommands.OpenNarrationCommand.Execute(null);
                    }
                    break;
                }

                default:
                    // Unknown keys return before Handled is set, so they keep routing to other
                    // handlers.
                    return;
            }

            // A known key is marked handled even when its command's CanExecute was false, so it
            // never reaches other handlers.
            e.Handled = true;
        }

        // SCUI-159586 Tool tip not appearing on spliitters. Worked around this by adding ScaleUIToolTipHelper stuff.
        private void Splitter_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // When the helper says no tip is needed, marking the event handled stops the tooltip
            // from opening.
            if (!ScaleUIToolTipHelper.NeedsToShow())
            {
                e.Handled = true;
                return;
            }

            // The helper is told that the tip was shown.
            ScaleUIToolTipHelper.Showed(); 
        }

        /// <summary>
        /// The tool buttons (rhythm, fit to music, subtitle, detect) open their menu on a click.
        /// </summary>
        private void ToolMenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The menu is taken from the clicked element, so each button must have its own
            // ContextMenu set.
            ContextMenu menu = (sender as FrameworkElement).ContextMenu;
            // The menu is placed against the button that was clicked.
            menu.PlacementTarget = sender as UIElement;
            menu.IsOpen = true;
        }

        /// <summary>
        /// The mode texts switch the title to expert (AdvancedModeText) or easy (ExpressModeText) mode.
        /// </summary>
        private void ModeText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Passes true when the sender is ExpressModeText and false for any other sender, such
            // as AdvancedModeText.
            EditingViewSwitcher.SwitchEditingMode(sender == ExpressModeText);
        }
    }
}
