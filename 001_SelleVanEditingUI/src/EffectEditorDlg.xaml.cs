/*
 * Hosts the effect editor as a tool window owned by the main window and keeps its view model in
 * step with the movie selection. The view model is created in the constructor and again on Loaded
 * if Unloaded has discarded it. Loaded wires list drag-and-drop to the view model, publishes the
 * static Instance and subscribes to selection changes. Unloaded undoes each of these and disposes
 * the view model. A selection change shows one item or several, or closes the window when nothing
 * is selected.
 */
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Serialization;
using SelleVan.Movie.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EffectEditorDlg.xaml
    /// </summary>
    public partial class EffectEditorDlg : ToolWindow
    {
        private EffectEditorViewModel _viewModel;
        private ListDragHelper<EffectEditorItemViewModel> _listDragHelper = null;
        private static EffectEditorDlg _instance = null;
        public static EffectEditorDlg Instance
        {
            get { return EffectEditorDlg._instance; }
        }


        public EffectEditorDlg(string title)
        {
            // Handlers are attached before InitializeComponent so none of these events can be
            // missed.
            Loaded += EffectEditorDlg_Loaded;
            Unloaded += EffectEditorDlg_Unloaded;
            KeyUp += EffectEditorDlg_KeyUp;

            InitializeComponent();

            this.Owner = AppSolution.MainWindow;

            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }

            _viewModel = Init();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Starts the view model with an empty effect list that ResetEffectItem fills later.
        /// </summary>
        public EffectEditorViewModel Init()
        {
            EffectEditorViewModel model = new EffectEditorViewModel()
            {
                EffectItems = new System.Collections.ObjectModel.ObservableCollection<EffectEditorItemViewModel>()
            };

            return model;
        }

        public void ResetItem(VisualItem item)
        {
            if (_viewModel != null)
            {
                // A null item gives an empty title but is still passed to the view model.
                Title = item == null ? string.Empty : item.Name;
                _viewModel.ResetEffectItem(item);
            }
        }

        /// <summary>
        /// Reads the last element for the title, so the list must hold at least one item; the
        /// handler below passes only lists of two or more.
        /// </summary>
        public void ResetItems(IList<VisualItem> items)
        {
            if (_viewModel != null)
            {
                VisualItem lastItem = items[items.Count - 1];
                Title = lastItem == null ? string.Empty : lastItem.Name;
                _viewModel.ResetEffectItem(items);
            }
        }

        /// <summary>
        /// Reactivating the owner returns focus to the main window after this tool window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }

        /// <summary>
        /// After an earlier Unloaded has disposed and cleared the view model, a reload builds a
        /// fresh one and rebinds DataContext.
        /// </summary>
        void EffectEditorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null)
            {
                _viewModel = Init();
                DataContext = _viewModel;
            }

            _listDragHelper = new ListDragHelper<EffectEditorItemViewModel>(EffectEditorList);
            _listDragHelper.ProcessIsAllowed += new EventHandler<ProcessIsAllowedDropEventArgs<EffectEditorItemViewModel>>(_viewModel.ProcessIsAllowed);
            _listDragHelper.ProcessDrop += new EventHandler<ProcessDropEventArgs<EffectEditorItemViewModel>>(_viewModel.ProcessDrop);

            // Instance is non-null only between Loaded and Unloaded.
            _instance = this;

            EditingSolution.GetEvent<MovieSelectedChangedEvent>().Subscribe(HandleMovieSelectedChanged);
        }

        void EffectEditorDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing freshly built delegates works because delegates compare equal by target and
            // method; this must run before _viewModel is cleared, as they read it.
            _listDragHelper.ProcessIsAllowed -= new EventHandler<ProcessIsAllowedDropEventArgs<EffectEditorItemViewModel>>(_viewModel.ProcessIsAllowed);
            _listDragHelper.ProcessDrop -= new EventHandler<ProcessDropEventArgs<EffectEditorItemViewModel>>(_viewModel.ProcessDrop);

            _instance = null;
            _listDragHelper = null;
            _viewModel.Dispose();
            _viewModel = null;

            EditingSolution.GetEvent<MovieSelectedChangedEvent>().Unsubscribe(HandleMovieSelectedChanged);
        }

        private void HandleMovieSelectedChanged(MovieSelectedChangedEventArgs args)
        {
            // Storyboard mode ignores selection changes, leaving the editor as it is.
            if (EditingViewSolution.CurrentMovieMode == MovieMode.StoryBoard)
            {
                return;
            }

            var selectedList = EditingViewSolution.MovieView.Selected.SelectedItems;
            if (selectedList.Count == 1)
            {
                // A selected entry whose virtual item is not a VisualItem arrives here as null.
                ResetItem(selectedList[0].GetVirtualItem as VisualItem);
            }
            else if (selectedList.Count > 1)
            {
                List<VisualItem> eitems = new List<VisualItem>();
                foreach (var item in selectedList)
                {
                    eitems.Add(item.GetVirtualItem as VisualItem);
                }

                ResetItems(eitems);
            }
            else
            {
                // With nothing selected there is nothing to edit, so the window closes.
                Close();
            }
        }

        void EffectEditorDlg_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

    }
}
