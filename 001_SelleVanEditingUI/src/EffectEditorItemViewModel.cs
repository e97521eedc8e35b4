/*
 * Base view model for one effect editor entry, wrapping an EffectItem and its owning
 * EffectEditorViewModel. It exposes the item's name, the apply-to-all toggle and a delete command,
 * and it forwards delete and apply-all handling to the parent. Every edit is recorded through the
 * parent host model's undo history as a Start/Commit pair.
 */
using System.Windows;
using System.Windows.Input;

using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// This class is the view model of all effect editor item
    /// </summary>
    public class EffectEditorItemViewModel : ViewModeBase
    {
        #region Protected members
        protected EffectItem _item;
        protected bool _isShowApplyAll;
        protected EffectEditorViewModel _parent;
        protected ICommand _deleteCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Returns empty and ignores writes while no item is attached, such as after Dispose or for
        /// composite items built without one.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (_item != null)
                {
                    return _item.Name;
                }
                return string.Empty;
            }
            
            set
            {
                if (_item != null)
                {
                    _item.Name = value;
                }
            }
        }

        public EffectItem DataModel
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }

        public bool IsShowApplyAll
        {
            get
            {
                return _isShowApplyAll;
            }
        }

        public bool IsApplyAll
        {
            get
            {
                return DataModel != null && DataModel.IsApplyToAll;
            }
            
            // Runs only for a real change on an attached item. Fast/slow motion effects record
            // seek and save actions around the edit; other effects record a timeline refresh
            // instead.
            set
            {
                if (DataModel != null && IsApplyAll != value)
                {
                    if (EffectGuids.IsFastSlowMotion(DataModel.NeeGuid))
                    {
                        History.Start("Apply all effect", new ActionUndoUnit(EasyModeViewModel.SeekToUnderTimeCursorItem),
                            new ActionUndoUnit(EasyModeViewModel.SaveUnderTimeCursorItem), false);
                    }
                    else
                    {
                        History.Start("Apply all effect", EditingViewSolution.OnTimelineChanged);
                    }
                    
                    DataModel.IsApplyToAll = value;

                    // The parent is notified before Commit, so whatever it changes is undone
                    // together with the flag.
                    _parent.ProcessApplyAllChanged(this);
                    History.Commit();
                }
            }
        }

        public ICommand DeleteCommand
        {
            get 
            { 
                return _deleteCommand; 
            }
        }

        /// <summary>
        /// Read through the parent on each access, so a parent is required before any edit is made.
        /// </summary>
        public History History
        {
            get
            {
                return _parent.HostModel.UndoHistory;
            }
        }

        #endregion

        #region Constructor

        public EffectEditorItemViewModel(EffectEditorViewModel parent, EffectItem item, bool isShowApplyAll)
        {
            _parent = parent;
            _item = item;
            _isShowApplyAll = isShowApplyAll;
            _deleteCommand = new DelegateCommand<object>(ProcessDelete);
        }
        #endregion

        #region Public Methods
        public void ProcessDelete(object param)
        {
            _parent.ProcessItemDelete(this);
        }

        /// <summary>
        /// Static anchor point effects get no refresh action (null). Other effects get an undo unit
        /// that refreshes their own start-and-duration range.
        /// </summary>
        protected ActionUndoUnit<TimelineRange> GetEffectPropertiesChangedAction()
        {
            if (DataModel.AssetType == AssetType.StaticAnchorPointEffect)
            {
                return null;
            }

            return new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged, new TimelineRange(DataModel.StartTime, DataModel.Duration));
        }

        /// <summary>
        /// Empty by default; subclasses override it to respond to a format change.
        /// </summary>
        public virtual void OnEasyModeFormatChanged(string formatName)
        {
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Clearing the item makes Name return empty and IsApplyAll return false afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _item = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
