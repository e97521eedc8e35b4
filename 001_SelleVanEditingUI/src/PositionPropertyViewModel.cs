using System.Windows;

namespace SelleVan.EditingUI
{
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Utilities.UndoRedo;

    /// <summary>
    /// Base view model for a position property: exposes the model's X and Y and their ranges, and
    /// wraps each edit in an undo/redo unit. Derived classes may rescale these values for display.
    /// </summary>
    public abstract class PositionPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Create an instance of the PositionPropertyViewModel class
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyEffectItem"></param>
        public PositionPropertyViewModel(FXPropertyPosition property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        /// <summary>
        /// PositionX
        /// </summary>
        public virtual double ValueX
        {
            get
            {
                return ((FXPropertyPosition)model).ValueX;
            }

            set
            {
                // Setting the same value again records no undo step and raises no change.
                if (ValueX != value)
                {
                    /// Start unit undo/redo action
                    if (!isPartOfAction)
                    {
                        // A standalone edit opens its own undo unit. During a drag, isPartOfAction
                        // is set and the drag handlers own a single unit for the whole gesture.
                        History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)model).ValueX = value;

                    // Commit only the unit opened above; a drag's unit is committed when the drag
                    // completes.
                    if (!isPartOfAction)
                    {
                        // Set current Undo/Redo Task Status and Notify PropertyChanged Event
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// PositionY
        /// </summary>
        public virtual double ValueY
        {
            get
            {
                return ((FXPropertyPosition)model).ValueY;
            }

            set
            {
                if (ValueY != value)
                {
                    /// Start unit undo/redo action
                    if (!isPartOfAction)
                    {
                        // Same undo rule as ValueX: one unit per edit unless a drag already holds
                        // one open.
                        History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)model).ValueY = value;

                    if (!isPartOfAction)
                    {
                        // Set current Undo/Redo Task Status and Notify PropertyChanged Event
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Minimum X
        /// </summary>
        public virtual double MinX
        {
            get
            {
                return ((FXPropertyPosition)model).MinX;
            }
        }

        /// <summary>
        /// Maximum X
        /// </summary>
        public virtual double MaxX
        {
            get
            {
                return ((FXPropertyPosition)model).MaxX;
            }
        }

        /// <summary>
        /// Minimum Y
        /// </summary>
        public virtual double MinY
        {
            get
            {
                return ((FXPropertyPosition)model).MinY;
            }
        }

        /// <summary>
        /// Maximum Y
        /// </summary>
        public virtual double MaxY
        {
            get
            {
                return ((FXPropertyPosition)model).MaxY;
            }
        }
    }
}
