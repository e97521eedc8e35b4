/*
 * Builds the property-panel node for a transition item. The constructor accepts only a
 * TransitionItemViewModel and creates one child view model per entry in its TransitionProperty
 * list. Duration writes go to the underlying TransitionItem and then publish a
 * MovieTimeShowChangedEvent that moves the playback cursor onto the transition. Edits are wrapped
 * in History Start/Commit pairs; during a drag in the time editor, OnValueDragStarted opens one
 * pair and sets isPartOfAction, so each intermediate Duration write joins that pair until
 * OnValueDragCompleted commits it. OnLoaded and OnUnLoaded attach and detach the same handlers on
 * named controls of the view. The Remove, Save and Alignment commands all act on the same
 * transition item.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using Ellemex.License;
using System.Windows.Controls.Primitives;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public class PropertyTransitionItemViewModel : PropertyItemBaseViewModel
    {
        #region Construct
        public PropertyTransitionItemViewModel(VisualItemViewModel model, TreeViewItemViewModel parent)
            : base(model, parent)
        {
            // Every member casts model to TransitionItemViewModel, so any other model is rejected
            // before a handler is attached.
            if (!(model is TransitionItemViewModel))
            {
                throw new NotSupportedException("Create PropertyTransitionItemViewModel from TransitionItemViewModel Only.");
            }

            model.PropertyChanged += new PropertyChangedEventHandler(OnTransitionItemViewModelPropertyChanged);

            for (int i = 0; i < ((TransitionItemViewModel)model).TransitionProperty.Properties.Count; ++i)
            {
                // The item ID and index i tie each child to its position in Properties. A null
                // result is skipped, so Children can be shorter than Properties.
                PropertyBaseViewModel viewModel = ViewModelCreater.CreatePropertyViewModel(((TransitionItemViewModel)model).ID, 
                    i, ((TransitionItemViewModel)model).TransitionProperty.Properties[i], this);

                if (viewModel != null)
                {
                    this.Children.Add(viewModel);
                }
            }
        }
        #endregion Construct

        #region Properties
        public long Duration
        {
            get
            {
                return ((TransitionItemViewModel)model).Duration;
            }

            set
            {
                // Assigning the current value does nothing, so no empty history entry is opened.
                if (Duration != value)
                {
                    // Outside a drag, each assignment is its own history entry. During a drag,
                    // OnValueDragStarted has already opened one, so Start and Commit are skipped
                    // here and all steps of the drag commit together.
                    if (isPartOfAction == false)
                    {
                        History.Start("Duration", EditingViewSolution.OnTimelineChanged);
                        NotifyStartPropertyChange();
                    }

                    TransitionItem transition = model.DataModel as TransitionItem;
                    if (transition != null)
                    {
                        // The new length is applied before the cursor target is computed, so
                        // StartTime and Duration below are read after the change.
                        transition.ChangeDuration(value);

                        // For a Cut transition the cursor goes to StartTime + Duration - 1; for
                        // example, StartTime 100 and Duration 5 give 104. Other types go to
                        // StartTime. The event is published only when a movie view exists and its
                        // current time differs from the target, and the first argument carries the
                        // old time.
                        if (transition.TransitionType == TransitionType.Cut && EditingViewSolution.MovieView != null && EditingViewSolution.MovieView.TimeShow.CurrentTime != transition.StartTime + transition.Duration - 1)
                        {
                            EditingSolution.GetEvent<MovieTimeShowChangedEvent>()
                                .Publish(new MovieTimeShowChangedEventArgs(EditingViewSolution.MovieView.TimeShow.CurrentTime, transition.StartTime + transition.Duration - 1));
                        }
                        else if (EditingViewSolution.MovieView != null && EditingViewSolution.MovieView.TimeShow.CurrentTime != transition.StartTime)
                        {
                            EditingSolution.GetEvent<MovieTimeShowChangedEvent>()
                                .Publish(new MovieTimeShowChangedEventArgs(EditingViewSolution.MovieView.TimeShow.CurrentTime, transition.StartTime));
                        }   
                        
                        // MaxDuration is read from the data model on each get, so bindings are
                        // asked to re-read it after the duration change.
                        OnPropertyChanged("MaxDuration");
                    }

                    if(isPartOfAction == false)
                    {
                        History.Commit();
                    }
                }
            }
        }

        public long MaxDuration
        {
            get         
            {
                // Returns 0 when the data model is not a TransitionItem.
                TransitionItem transition = model.DataModel as TransitionItem;
                if (transition != null)
                {
                    return transition.MaxDuration;
                }

                return 0;
            }
        }

        public long MinDuration
        {
            get
            {
                // The lower bound is a shared timeline constant and is not read from the item.
                return TimeLineConstant.MIN_TRANSITION_DURATION;
            }
        }

        public bool IsVisible
        {
            get
            {
                return ((TransitionItemViewModel)model).IsVisible;
            }
            set
            {
                // The item view model is written only when the value actually differs.
                if (IsVisible != value)
                {
                    ((TransitionItemViewModel)model).IsVisible = value;
                }
            }
        }

        public override bool IsExpanded
        {
            get
            {
                // Unlike the text node there is no CanExpand check, so the stored flag is returned
                // as it is, after the header resources are switched to match it.
                if (((TransitionItemViewModel)model).IsPropertyExpanded)
                {
                    LoadExpandResource();
                }
                else
                {
                    LoadNormalResource();
                }

                return ((TransitionItemViewModel)model).IsPropertyExpanded;
            }

            set
            {
                if (((TransitionItemViewModel)model).IsPropertyExpanded != value)
                {
                    ((TransitionItemViewModel)model).IsPropertyExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public TransitionType TransitionType
        {
            get
            {
                return ((TransitionItemViewModel)model).TransitionType;
            }
            // Assignments are accepted and discarded, so the value always comes from the item view
            // model.
            set
            {
            }
           
        }

        /// <summary>
        /// Get AssetType
        /// </summary>
        public AssetType AssetType
        {
            get
            {
                return ((TransitionItemViewModel)model).AssetType;
            }
        }
        #region ICommand
        /// <summary>
        /// Set command for button of Remove
        /// </summary>
        public ICommand IRemoveSelfCommand
        {
            get
            {
                return new RemoveSelfCommand(this);
            }
        }

        /// <summary>
        /// Set command for button of Save
        /// </summary>
        public ICommand ISaveSelfCommand
        {
            get
            {
                return new SaveSelfCommand(this);
            }
        }

        /// <summary>
        /// Alignment command for toggle buttons
        /// </summary>
        public ICommand AlignmentCommand
        {
            get
            {
                // A new command is built on every read. Execute returns early when the
                // TuningOhneAdd limitation value is zero or less, and it acts only on Overlap
                // transitions. The can-execute check uses the same Overlap test, so the command
                // reports itself not executable for other types.
                return new DelegateCommand<object>((object param) =>
                                            {
                                            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TuningOhneAdd, false, true) <= 0)
                                                    return;
                            if (TransitionType == TransitionType.Overlap)
                            {
                                History.Start("Alignment", EditingViewSolution.OnTimelineChanged);
                                NotifyStartPropertyChange();

                                TransitionItem transitionItem = ((TransitionItemViewModel)model).DataModel as TransitionItem;
                                if (transitionItem != null)
                                {
                                    // The command parameter must be a string naming a
                                    // TransitionAlignment member. Enum.Parse throws for any other
                                    // text, and the cast throws for a non-string.
                                    transitionItem.ChangeAlignment((TransitionAlignment)Enum.Parse(typeof(TransitionAlignment), (string)param));
                                }

                                // The entry is committed first; the cursor is then sent to the
                                // transition's StartTime as read after the alignment change.
                                History.Commit();

                                // seek the cursor to the alignment of the transition.
                                if (EditingViewSolution.MovieView != null && EditingViewSolution.MovieView.TimeShow.CurrentTime != transitionItem.StartTime)
                                {
                                    EditingSolution.GetEvent<MovieTimeShowChangedEvent>()
                                        .Publish(new MovieTimeShowChangedEventArgs(EditingViewSolution.MovieView.TimeShow.CurrentTime, transitionItem.StartTime));
                                }
                            }
                        },
                                            (object param) =>
                                            {
                                                return TransitionType == TransitionType.Overlap;
                                            });
            }
        }
        #endregion ICommand

        protected override void OnLoaded(object sender)
        {
            base.OnLoaded(sender);

            // view is the loaded control. Named elements are looked up by name, and any that are
            // not found are skipped.
            ValueEditor editor = view.FindName("TimeDisplayer") as ValueEditor;
            if (editor != null)
            {
                editor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                // The drag start and completion events bracket a single history entry around all
                // value changes of one drag.
                editor.ValueDragStarted += new RoutedEventHandler(OnValueDragStarted);
                editor.ValueDragCompleted += new RoutedEventHandler(OnValueDragCompleted);
            }

            // The three cut alignment buttons share one preview mouse handler.
            ToggleButton button = view.FindName("CutEndAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown += toggleButton_PreviewMouseLeftButtonDown;
            }
            button = view.FindName("CutCenterAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown += toggleButton_PreviewMouseLeftButtonDown;
            }
            button = view.FindName("CutStartAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown += toggleButton_PreviewMouseLeftButtonDown;
            }
        }  

        protected override void OnUnLoaded(object sender)
        {
            base.OnUnLoaded(sender);

            // This mirrors OnLoaded so that every handler attached there is removed. New
            // RoutedEventHandler instances over the same methods compare equal, so each -= finds
            // its match.
            ValueEditor editor = view.FindName("TimeDisplayer") as ValueEditor;
            if (editor != null)
            {
                editor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                editor.ValueDragStarted -= new RoutedEventHandler(OnValueDragStarted);
                editor.ValueDragCompleted -= new RoutedEventHandler(OnValueDragCompleted);
            }

            ToggleButton button = view.FindName("CutEndAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown -= toggleButton_PreviewMouseLeftButtonDown;
            }
            button = view.FindName("CutCenterAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown -= toggleButton_PreviewMouseLeftButtonDown;
            }
            button = view.FindName("CutStartAlignmentButton") as ToggleButton;
            if (button != null)
            {
                button.PreviewMouseLeftButtonDown -= toggleButton_PreviewMouseLeftButtonDown;
            }
        }
        private void OnValueDragStarted(object sender, RoutedEventArgs e)
        {
            // Setting isPartOfAction makes the Duration setter skip its own Start and Commit while
            // this entry stays open.
            isPartOfAction = true;
            History.Start("Duration", EditingViewSolution.OnTimelineChanged);
            NotifyStartPropertyChange();
        }

        private void OnValueDragCompleted(object sender, RoutedEventArgs e)
        {
            // Commits the entry opened at drag start, then clears the flag so that later single
            // edits open their own entries again.
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// DataModel's propertychanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTransitionItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {        
            string strProperty = e.PropertyName;

            switch(strProperty)
            {                
                // Bindings on this node use IsExpanded, so the model's IsPropertyExpanded is
                // announced under that name. Other names pass through unchanged.
                case "IsPropertyExpanded":
                    {
                        OnPropertyChanged("IsExpanded");
                    }
                    break;                    
                default:
                    {
                        OnPropertyChanged(e.PropertyName);
                    }
                    break;
            }
        }
        #endregion Properties

        #region Functions
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // A new delegate over the same method compares equal, so this removes the
                // constructor's subscription before the children are disposed.
                model.PropertyChanged -= new PropertyChangedEventHandler(OnTransitionItemViewModelPropertyChanged);

                if (this.Children != null)
                {
                    foreach (PropertyBaseViewModel viewModel in this.Children)
                    {
                        if (viewModel != null)
                        {
                            viewModel.Dispose();
                        }
                    }
                }
            }

            base.Dispose(disposing);
        }

        #region ICommand

        class RemoveSelfCommand : ViewModelCommandBase<PropertyTransitionItemViewModel>
        {
            public RemoveSelfCommand(PropertyTransitionItemViewModel viewModel)
                : base(viewModel)
            { }

            public override void Execute(object parameter)
            {
                // In easy mode the limitation check is skipped. Otherwise a TuningOhneAdd value of
                // zero or less stops the removal before any history entry is opened.
                if (!EditingViewSolution.EditViewModel.IsEasyModeView)
                {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TuningOhneAdd, false, true) <= 0)
                        return;
                }

                // The removal is recorded with the same EditingViewSolution.OnTimelineChanged
                // argument that the Duration and Alignment edits pass.
                viewModel.History.Start("Remove", EditingViewSolution.OnTimelineChanged);
                viewModel.RemoveSelf();
                viewModel.History.Commit();
            }
        }

        /// <summary>
        /// Command for the button of Save
        /// </summary>
        class SaveSelfCommand : ViewModelCommandBase<PropertyTransitionItemViewModel>
        {
            public SaveSelfCommand(PropertyTransitionItemViewModel viewModel)
                : base(viewModel)
            { }

            public override void Execute(object parameter)
            {
                viewModel.SaveSelf();
            }
        }
        #endregion ICommand

        private void RemoveSelf()
        {
            // The removal is delegated to the item view model, with
            // TrackOperateMode_DeleteItemFromUI passed as the mode.
            if (model is TransitionItemViewModel)
            {
                ((TransitionItemViewModel)model).RemoveItSelf(TrackOperateMode.TrackOperateMode_DeleteItemFromUI);
            }
        }

        private void SaveSelf()
        {
            // Both tracking events are recorded before the dialog opens, so they fire even when
            // the save is cancelled.
            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Save own template", "General", "Editing screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Save transition to my transitions", "Save own template", "Editing screen");

            TransitionItemViewModel viewModel = model as TransitionItemViewModel;
            if (viewModel == null)
            {
                return;
            }

            TransitionItem transitionItem = viewModel.DataModel as TransitionItem;
            // The effect asset's name seeds both the dialog and the default-name helper. It stays
            // empty when the data model is not a TransitionItem.
            string strTransitionName = "";
            if (transitionItem != null)
            {
                strTransitionName = transitionItem.AssetID.EffectAsset.Name;
            }

            SaveCustomEffectDlg dlg = new SaveCustomEffectDlg(Strings.AssetsManagerGroupMyTransition, Strings.AssetsTransitionName,
                viewModel.AssetType, viewModel.ID, strTransitionName);
            dlg.EffectName = CustomEffectHelper.GetDefaultEffectName(viewModel.IsCustom, viewModel.AssetType, viewModel.ID, viewModel.Name, strTransitionName);
            bool? bRet = dlg.ShowDialog();
            // Only an explicit true dialog result with a non-empty name leads to a save.
            if (bRet.HasValue && bRet.Value)
            {
                string strEffectName = dlg.EffectName;
                if (!String.IsNullOrEmpty(strEffectName))
                {
                    try
                    {
                        TransitionItem item = viewModel.DataModel as TransitionItem;
                        if (item != null)
                        {
                            // The save is recorded in the solution-wide history, not this node's
                            // History. Any exception from the save is written to the trace and not
                            // rethrown.
                            EditingViewSolution.Current.History.Start("SaveMyProperties");

                            item.SaveMyProperties(strEffectName);

                            EditingViewSolution.Current.History.Commit();
                        }
                    }
                    catch (Exception e)
                    {
                        NVTrace.ExceptionOutput(e);
                    }
                }
            }
        }
        #endregion Functions
    }
}
