#region Namespace Imports

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;

#endregion

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Base of the rows under an effect in the property panel: one row edits one effect property
    /// (or, for the composite rows, several properties of the effect item the parent wraps).
    /// </summary>
    public abstract class PropertyBaseViewModel : TreeViewItemViewModel, INotifyTimelineFormatChanged
    {
        protected FXProperty model;
        protected bool isPartOfAction;

        #region Constructor

        protected PropertyBaseViewModel(TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
        }

        protected PropertyBaseViewModel(FXProperty property, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            model = property;
            if (model != null)
            {
                model.PropertyChanged += PropertyPropertyChanged;
            }
        }

        #endregion

        #region Public Properties

        public virtual string Name
        {
            get { return model != null ? model.Name : string.Empty; }
        }

        public FXProperty Model
        {
            get { return model; }
        }

        /// <summary>
        /// True when key frames are switched on for the effect this row belongs to.
        /// </summary>
        public bool IsKeyFrameChecked
        {
            get
            {
                PropertyEffectItemViewModel owner = FindParent<PropertyEffectItemViewModel>();
                return owner != null && owner.IsKeyFrameEnable;
            }
        }

        internal History History
        {
            get { return EditingViewSolution.Current.History; }
        }

        public ICommand LoadedCommand
        {
            get { return new DelegateCommand<object>(OnDataTypeUILoaded); }
        }

        public ICommand UnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnDataTypeUIUnLoaded); }
        }

        #endregion

        #region INotifyTimelineFormatChanged Members

        public virtual void OnTimelineFormatChanged(string formatName)
        {
        }

        #endregion

        #region Protected Methods

        protected virtual void OnDataTypeUILoaded(object sender)
        {
        }

        protected virtual void OnDataTypeUIUnLoaded(object sender)
        {
        }

        /// <summary>
        /// Raises the model's property changes again on this row, so bindings to the row follow
        /// undo, redo and edits made elsewhere.
        /// </summary>
        protected virtual void PropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// The undo unit a property change records: it refreshes the time range of the effect item
        /// this row belongs to when the change is undone or redone.
        /// </summary>
        internal ActionUndoUnit<TimelineRange> GetEffectPropertiesChangedAction()
        {
            PropertyItemBaseViewModel owner = FindParent<PropertyItemBaseViewModel>();
            VisualItemViewModel item = owner != null ? owner.Model : null;
            TimelineRange range = item != null ? new TimelineRange(item.StartTime, item.Duration) : new TimelineRange(0, 0);
            return new ActionUndoUnit<TimelineRange>(EditingViewSolution.OnEffectPropertiesChanged, range);
        }

        /// <summary>
        /// Publishes the start of a change for the effect item this row belongs to.
        /// </summary>
        internal void NotifyStartPropertyChange()
        {
            PropertyItemBaseViewModel owner = FindParent<PropertyItemBaseViewModel>();
            if (owner != null)
            {
                owner.NotifyStartPropertyChange();
            }
        }

        protected virtual void OnPreValueEdit(object sender, RoutedEventArgs e)
        {
            if (!(sender is ValueEditor))
            {
                throw new NotSupportedException("sender must be ValueEditor control!");
            }

            // Same rule as the effect rows: outside easy mode the property limitation stops the edit.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)(501), false, true) <= 0)
            {
                ((ValueEditor)sender).ShouldStopValueEdit = true;
            }
        }

        virtual protected void toggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton))
            {
                throw new NotSupportedException("sender must be ToggleButton control!");
            }

            if (!((ToggleButton)sender).IsChecked.Value
                && !EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)501, false, true) <= 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The preset buttons of a row (such as the anchor point corners) fall under the same limitation
        /// as its check boxes.
        /// </summary>
        virtual protected void toggleStatusButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)501, false, true) <= 0)
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && model != null)
            {
                model.PropertyChanged -= PropertyPropertyChanged;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
