/*
 * Exposes the ten properties of a vortex effect to a WPF editing view. These are three strengths,
 * each with a position, two on/off switches for a second and third vortex, and a horizontal and a
 * vertical speed. Each bindable member reads or writes a fixed slot of
 * effectItem.EffectProperty.Properties and casts it to the type that slot must hold. Writes are
 * wrapped in History entries: a single set makes one entry, while a drag opens one entry at drag
 * start and commits it at drag end, with isPartOfAction telling the setters not to open their own.
 * Changes raised by the underlying properties are re-raised under this class's member names, so
 * bindings refresh however the values change. The constructor and Dispose pair the model
 * subscriptions, and OnDataTypeUILoaded and OnDataTypeUIUnLoaded pair the view subscriptions.
 */
namespace SelleVan.EditingUI
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Utilities.UndoRedo;

    /// <summary>
    /// Relies on members inherited from PropertyBaseViewModel: History, isPartOfAction,
    /// GetEffectPropertiesChangedAction, NotifyStartPropertyChange and OnPropertyChanged. The slot
    /// layout it expects is: 0 and 1 are FXPropertyBool; 2, 4, 6, 8 and 9 are FXPropertyLong; 3, 5
    /// and 7 are FXPropertyPosition. A property list that is shorter than ten or holds other types
    /// makes the members throw IndexOutOfRange or InvalidCast exceptions.
    /// </summary>
    public sealed class VortexPropertyViewModel : PropertyBaseViewModel
    {

        /// <summary>
        /// The effect whose property list backs every member. It is kept for the life of the view
        /// model so that Dispose can unsubscribe from the same property objects the constructor
        /// subscribed to.
        /// </summary>
        private EffectItemViewModel effectItem;

        /// <summary>
        /// effectItem must be non-null, and its property list must be filled before construction,
        /// because ten subscriptions are made here at once. propertyEffectItem is only passed to
        /// the base class.
        /// </summary>
        public VortexPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            this.effectItem = effectItem;
            // Subscriptions are made in an order that differs from slot order, but each handler is
            // tied to exactly one slot. Each subscription keeps this view model reachable from the
            // property object until Dispose removes it.
            effectItem.EffectProperty.Properties[2].PropertyChanged += new PropertyChangedEventHandler(PropertyStrength1_PropertyChanged);
            effectItem.EffectProperty.Properties[3].PropertyChanged += new PropertyChangedEventHandler(PropertyPosition1_PropertyChanged);
            effectItem.EffectProperty.Properties[0].PropertyChanged += new PropertyChangedEventHandler(PropertyVortex2nd_PropertyChanged);
            effectItem.EffectProperty.Properties[4].PropertyChanged += new PropertyChangedEventHandler(PropertyStrength2_PropertyChanged);
            effectItem.EffectProperty.Properties[5].PropertyChanged += new PropertyChangedEventHandler(PropertyPosition2_PropertyChanged);
            effectItem.EffectProperty.Properties[1].PropertyChanged += new PropertyChangedEventHandler(PropertyVortex3rd_PropertyChanged);
            effectItem.EffectProperty.Properties[6].PropertyChanged += new PropertyChangedEventHandler(PropertyStrength3_PropertyChanged);
            effectItem.EffectProperty.Properties[7].PropertyChanged += new PropertyChangedEventHandler(PropertyPosition3_PropertyChanged);
            effectItem.EffectProperty.Properties[8].PropertyChanged += new PropertyChangedEventHandler(PropertyHorizontalSpeed_PropertyChanged);
            effectItem.EffectProperty.Properties[9].PropertyChanged += new PropertyChangedEventHandler(PropertyVerticalSpeed_PropertyChanged);
        }

        /// <summary>
        /// Label text is the property's Name with a colon appended, so a slot named "Strength"
        /// shows as "Strength:".
        /// </summary>
        public string Strength1Name
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Name + ":";
            }
        }

        /// <summary>
        /// Max, Min and Step are passed through unchanged for the bound editor's range and
        /// increment. The setter below does no clamping of its own.
        /// </summary>
        public int Strength1Max
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Max;
            }
        }

        public int Strength1Min
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Min;
            }
        }

        public int Strength1Step
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Step;
            }
        }

        /// <summary>
        /// When not dragging, a set makes one undoable entry. During an editor drag, sets only
        /// write the value, and the entry opened by the drag handler collects them.
        /// </summary>
        public int Strength1Value
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Value;
            }
            set
            {
                // An unchanged value returns at once, so re-setting the same number makes no empty
                // history entry and no write.
                if (Strength1Value != value)
                {
                    // When no drag is in progress, this set opens its own entry.
                    // NotifyStartPropertyChange follows Start and comes before the write, so it
                    // runs while the old value is still in place.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Value = value;

                    // Commit comes after the write, so the entry closes with the new value stored.
                    // During a drag the commit is left to the drag-completed handler.
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 3 label, colon appended like the other names.
        /// </summary>
        public string Position1Name
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).Name + ":";
            }
        }

        /// <summary>
        /// X and Y are separate bindable members over the same FXPropertyPosition object, and each
        /// setter writes only its own coordinate. Outside a drag, each coordinate change is its own
        /// history entry, labelled "ValueX" here.
        /// </summary>
        public double Position1ValueX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).ValueX;
            }
            set
            {
                // An unchanged X returns without touching History or the property.
                if (Position1ValueX != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).ValueX = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Y counterpart of Position1ValueX, writing only ValueY on slot 3 and using the history
        /// label "ValueY".
        /// </summary>
        public double Position1ValueY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).ValueY;
            }
            set
            {
                // An unchanged Y returns without touching History or the property.
                if (Position1ValueY != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).ValueY = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// The four bound getters expose slot 3's coordinate range to the editors. The setters do
        /// not enforce them.
        /// </summary>
        public double Position1MinX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).MinX;
            }
        }

        public double Position1MaxX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).MaxX;
            }
        }

        public double Position1MinY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).MinY;
            }
        }

        public double Position1MaxY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[3]).MaxY;
            }
        }

        /// <summary>
        /// Slot 0 label for the switch that turns the second vortex on or off.
        /// </summary>
        public string Vortex2ndName
        {
            get
            {
                return ((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Name + ":";
            }
        }

        /// <summary>
        /// Unlike the numeric setters, this one ignores isPartOfAction. Every real change opens and
        /// commits its own entry, even if a drag flag happens to be set.
        /// </summary>
        public bool Vortex2ndValue
        {
            get
            {
                return ((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Value;
            }
            set
            {
                // An unchanged state returns early, so no history entry is made.
                if (Vortex2ndValue != value)
                {
                    // Start, notify, write and commit happen in the same order as the numeric
                    // setters. Here they are unconditional.
                    History.Start("Value", GetEffectPropertiesChangedAction(), true);
                    NotifyStartPropertyChange();

                    ((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Value = value;

                    History.Commit();
                }

            }
        }

        /// <summary>
        /// Slot 4 label for the second strength.
        /// </summary>
        public string Strength2Name
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Name + ":";
            }
        }

        /// <summary>
        /// Slot 4 range and increment for the bound editor, passed through unchanged.
        /// </summary>
        public int Strength2Max
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Max;
            }
        }

        public int Strength2Min
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Min;
            }
        }

        public int Strength2Step
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Step;
            }
        }

        /// <summary>
        /// Same pattern as Strength1Value, applied to slot 4: one entry per set outside a drag, and
        /// a plain write inside one.
        /// </summary>
        public int Strength2Value
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Value;
            }
            set
            {
                // Equal values are skipped, so no history entry is opened.
                if (Strength2Value != value)
                {
                    // Only a set made outside a drag opens and commits its own entry.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyLong)effectItem.EffectProperty.Properties[4]).Value = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 5 label for the second vortex's position.
        /// </summary>
        public string Position2Name
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).Name + ":";
            }
        }

        /// <summary>
        /// Writes only the X coordinate of slot 5, with the same drag-aware history handling as
        /// Position1ValueX.
        /// </summary>
        public double Position2ValueX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).ValueX;
            }
            set
            {
                // An unchanged X is skipped before any history work.
                if (Position2ValueX != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).ValueX = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Writes only the Y coordinate of slot 5. Outside a drag, the entry is labelled "ValueY".
        /// </summary>
        public double Position2ValueY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).ValueY;
            }
            set
            {
                // An unchanged Y is skipped before any history work.
                if (Position2ValueY != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).ValueY = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 5 X and Y bounds for the bound editors. Neither setter checks them.
        /// </summary>
        public double Position2MinX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).MinX;
            }
        }

        public double Position2MaxX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).MaxX;
            }

        }

        public double Position2MinY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).MinY;
            }
        }

        public double Position2MaxY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[5]).MaxY;
            }
        }

        /// <summary>
        /// Slot 1 label for the switch that turns the third vortex on or off.
        /// </summary>
        public string Vortex3rdName
        {
            get
            {
                return ((FXPropertyBool)effectItem.EffectProperty.Properties[1]).Name + ":";
            }
        }

        /// <summary>
        /// Same as Vortex2ndValue, but on slot 1: every real change is its own committed entry,
        /// whatever isPartOfAction says.
        /// </summary>
        public bool Vortex3rdValue
        {
            get
            {
                return ((FXPropertyBool)effectItem.EffectProperty.Properties[1]).Value;
            }
            set
            {
                // A repeated state returns without creating history.
                if (Vortex3rdValue != value)
                {
                    History.Start("Value", GetEffectPropertiesChangedAction(), true);
                    NotifyStartPropertyChange();

                    ((FXPropertyBool)effectItem.EffectProperty.Properties[1]).Value = value;

                    History.Commit();
                }

            }
        }

        /// <summary>
        /// Slot 6 label for the third strength.
        /// </summary>
        public string Strength3Name
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Name + ":";
            }
        }

        /// <summary>
        /// Slot 6 range and increment, passed through for the bound editor.
        /// </summary>
        public int Strength3Max
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Max;
            }
        }

        public int Strength3Min
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Min;
            }
        }

        public int Strength3Step
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Step;
            }
        }

        /// <summary>
        /// Same drag-aware pattern as the other strengths, applied to slot 6.
        /// </summary>
        public int Strength3Value
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Value;
            }
            set
            {
                // Equal values are skipped, so no entry is made.
                if (Strength3Value != value)
                {
                    // A set outside a drag wraps itself in Start and Commit. Inside a drag, the
                    // open entry collects the write.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyLong)effectItem.EffectProperty.Properties[6]).Value = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 7 label for the third vortex's position.
        /// </summary>
        public string Position3Name
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).Name + ":";
            }
        }

        /// <summary>
        /// Writes only the X coordinate of slot 7. Outside a drag, a change makes its own entry
        /// labelled "ValueX".
        /// </summary>
        public double Position3ValueX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).ValueX;
            }
            set
            {
                // An unchanged X is skipped.
                if (Position3ValueX != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).ValueX = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Writes only the Y coordinate of slot 7. Outside a drag, a change makes its own entry
        /// labelled "ValueY".
        /// </summary>
        public double Position3ValueY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).ValueY;
            }
            set
            {
                // An unchanged Y is skipped.
                if (Position3ValueY != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).ValueY = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 7 coordinate bounds for the bound editors. The setters do not enforce them.
        /// </summary>
        public double Position3MinX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).MinX;
            }
        }

        public double Position3MaxX
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).MaxX;
            }

        }

        public double Position3MinY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).MinY;
            }
        }

        public double Position3MaxY
        {
            get
            {
                return ((FXPropertyPosition)effectItem.EffectProperty.Properties[7]).MaxY;
            }
        }

        /// <summary>
        /// Slot 8 label for the horizontal speed.
        /// </summary>
        public string HorizontalSpeedName
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Name + ":";
            }
        }

        /// <summary>
        /// Slot 8 range and increment for the speed slider.
        /// </summary>
        public int HorizontalSpeedMax
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Max;
            }
        }

        public int HorizontalSpeedMin
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Min;
            }
        }

        public int HorizontalSpeedStep
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Step;
            }
        }

        /// <summary>
        /// Bound to the horizontal speed slider. While its thumb is dragged, each slider tick
        /// writes here without history, and the thumb handlers bracket the whole drag in one entry.
        /// </summary>
        public int HorizontalSpeedValue
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Value;
            }
            set
            {
                // An unchanged value, as from a slider that has not moved by a full value, is
                // skipped.
                if (HorizontalSpeedValue != value)
                {
                    // A click or keyboard change outside a thumb drag makes its own committed
                    // entry.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyLong)effectItem.EffectProperty.Properties[8]).Value = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Slot 9 label for the vertical speed.
        /// </summary>
        public string VerticalSpeedName
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Name + ":";
            }
        }

        /// <summary>
        /// Slot 9 range and increment for the vertical speed slider.
        /// </summary>
        public int VerticalSpeedMax
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Max;
            }
        }

        public int VerticalSpeedMin
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Min;
            }
        }

        public int VerticalSpeedStep
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Step;
            }
        }

        /// <summary>
        /// Bound to the vertical speed slider, with the same thumb-drag grouping as
        /// HorizontalSpeedValue.
        /// </summary>
        public int VerticalSpeedValue
        {
            get
            {
                return ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Value;
            }
            set
            {
                // An unchanged value is skipped.
                if (VerticalSpeedValue != value)
                {
                    // Only a set made outside a thumb drag records its own entry.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyLong)effectItem.EffectProperty.Properties[9]).Value = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Removes the change subscriptions made in the constructor, then forwards to the base
        /// class; view event unhooking happens when the view unloads.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The change subscriptions made in the constructor are removed here, so the effect
            // properties stop holding a reference to this view model through their events.
            effectItem.EffectProperty.Properties[2].PropertyChanged -= new PropertyChangedEventHandler(PropertyStrength1_PropertyChanged);
            // Removal works with a freshly created delegate because C# delegates compare equal
            // when their target and method match. The handler added in the constructor is
            // therefore the one removed.
            effectItem.EffectProperty.Properties[3].PropertyChanged -= new PropertyChangedEventHandler(PropertyPosition1_PropertyChanged);
            effectItem.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(PropertyVortex2nd_PropertyChanged);
            effectItem.EffectProperty.Properties[4].PropertyChanged -= new PropertyChangedEventHandler(PropertyStrength2_PropertyChanged);
            effectItem.EffectProperty.Properties[5].PropertyChanged -= new PropertyChangedEventHandler(PropertyPosition2_PropertyChanged);
            effectItem.EffectProperty.Properties[1].PropertyChanged -= new PropertyChangedEventHandler(PropertyVortex3rd_PropertyChanged);
            effectItem.EffectProperty.Properties[6].PropertyChanged -= new PropertyChangedEventHandler(PropertyStrength3_PropertyChanged);
            effectItem.EffectProperty.Properties[7].PropertyChanged -= new PropertyChangedEventHandler(PropertyPosition3_PropertyChanged);
            effectItem.EffectProperty.Properties[8].PropertyChanged -= new PropertyChangedEventHandler(PropertyHorizontalSpeed_PropertyChanged);
            effectItem.EffectProperty.Properties[9].PropertyChanged -= new PropertyChangedEventHandler(PropertyVerticalSpeed_PropertyChanged);
            // Base disposal runs last, after every slot subscription is gone. effectItem is still
            // read above, so it must not have been cleared before this call.
            base.Dispose(disposing);
        }

        /// <summary>
        /// sender must be a FrameworkElement, or the cast throws. Each control is found by its XAML
        /// name and cast with "as", so a missing control or a control of another type gives null
        /// and is skipped. A view that lacks some editors still loads without error.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            var ui = (FrameworkElement)sender;
            // All nine ValueEditors share OnPreValueEdit. Each editor gets its own drag-start and
            // drag-completed pair, so a drag opens an entry for just that field.
            var strength1Editor = ui.FindName("Strength1ValueEditor") as ValueEditor;
            if (strength1Editor != null)
            {
                strength1Editor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                strength1Editor.ValueDragStarted += new RoutedEventHandler(OnStrength1ValueEditorValueDragStarted);
                strength1Editor.ValueDragCompleted += new RoutedEventHandler(OnStrength1ValueEditorValueDragCompleted);
            }
            var position1XEditor = ui.FindName("Position1ValueXEditor") as ValueEditor;
            if (position1XEditor != null)
            {
                position1XEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position1XEditor.ValueDragStarted += new RoutedEventHandler(OnPosition1ValueXEditorValueDragStarted);
                position1XEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition1ValueXEditorValueDragCompleted);
            }
            var position1YEditor = ui.FindName("Position1ValueYEditor") as ValueEditor;
            if (position1YEditor != null)
            {
                position1YEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position1YEditor.ValueDragStarted += new RoutedEventHandler(OnPosition1ValueYEditorValueDragStarted);
                position1YEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition1ValueYEditorValueDragCompleted);
            }
            var strength2Editor = ui.FindName("Strength2ValueEditor") as ValueEditor;
            if (strength2Editor != null)
            {
                strength2Editor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                strength2Editor.ValueDragStarted += new RoutedEventHandler(OnStrength2ValueEditorValueDragStarted);
                strength2Editor.ValueDragCompleted += new RoutedEventHandler(OnStrength2ValueEditorValueDragCompleted);
            }
            var position2XEditor = ui.FindName("Position2ValueXEditor") as ValueEditor;
            if (position2XEditor != null)
            {
                position2XEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position2XEditor.ValueDragStarted += new RoutedEventHandler(OnPosition2ValueXEditorValueDragStarted);
                position2XEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition2ValueXEditorValueDragCompleted);
            }
            var position2YEditor = ui.FindName("Position2ValueYEditor") as ValueEditor;
            if (position2YEditor != null)
            {
                position2YEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position2YEditor.ValueDragStarted += new RoutedEventHandler(OnPosition2ValueYEditorValueDragStarted);
                position2YEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition2ValueYEditorValueDragCompleted);
            }
            var strength3Editor = ui.FindName("Strength3ValueEditor") as ValueEditor;
            if (strength3Editor != null)
            {
                strength3Editor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                strength3Editor.ValueDragStarted += new RoutedEventHandler(OnStrength3ValueEditorValueDragStarted);
                strength3Editor.ValueDragCompleted += new RoutedEventHandler(OnStrength3ValueEditorValueDragCompleted);
            }
            var position3XEditor = ui.FindName("Position3ValueXEditor") as ValueEditor;
            if (position3XEditor != null)
            {
                position3XEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position3XEditor.ValueDragStarted += new RoutedEventHandler(OnPosition3ValueXEditorValueDragStarted);
                position3XEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition3ValueXEditorValueDragCompleted);
            }
            var position3YEditor = ui.FindName("Position3ValueYEditor") as ValueEditor;
            if (position3YEditor != null)
            {
                position3YEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
                position3YEditor.ValueDragStarted += new RoutedEventHandler(OnPosition3ValueYEditorValueDragStarted);
                position3YEditor.ValueDragCompleted += new RoutedEventHandler(OnPosition3ValueYEditorValueDragCompleted);
            }
            // The slider drag events come from a Thumb looked up by the name "sliderThumb" inside
            // the slider. The two-step null check skips the wiring if either the slider or its
            // thumb is absent.
            var horizontalSpeedSlider = ui.FindName("HorizontalSpeedValueSlider") as FrameworkElement;
            Thumb horizontalSpeedThumb = null;
            if (horizontalSpeedSlider != null)
            {
                horizontalSpeedThumb = horizontalSpeedSlider.FindChildByName("sliderThumb") as Thumb;
            }
            // Only the thumb's drag start and end are hooked. Plain slider changes go through
            // HorizontalSpeedValue's own per-set history.
            if (horizontalSpeedThumb != null)
            {
                horizontalSpeedThumb.DragStarted += new DragStartedEventHandler(horizontalSpeedSliderThumb_DragStarted);
                horizontalSpeedThumb.DragCompleted += new DragCompletedEventHandler(horizontalSpeedSliderThumb_DragCompleted);
            }
            // The same thumb lookup and wiring as for the horizontal slider, applied to the
            // vertical slider.
            var verticalSpeedSlider = ui.FindName("VerticalSpeedValueSlider") as FrameworkElement;
            Thumb verticalSpeedThumb = null;
            if (verticalSpeedSlider != null)
            {
                verticalSpeedThumb = verticalSpeedSlider.FindChildByName("sliderThumb") as Thumb;
            }
            if (verticalSpeedThumb != null)
            {
                verticalSpeedThumb.DragStarted += new DragStartedEventHandler(verticalSpeedValueSliderThumb_DragStarted);
                verticalSpeedThumb.DragCompleted += new DragCompletedEventHandler(verticalSpeedValueSliderThumb_DragCompleted);
            }
            // The switch check boxes get only a preview mouse handler, with no drag pairing. The
            // Vortex setters already record their own history on every change.
            var vortex2ndCheckBox = ui.FindName("Vortex2ndNameCheckBox") as ToggleButton;
            if (vortex2ndCheckBox != null)
            {
                vortex2ndCheckBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(toggleButton_PreviewMouseLeftButtonDown);
            }
            var vortex3rdCheckBox = ui.FindName("Vortex3rdNameCheckBox") as ToggleButton;
            if (vortex3rdCheckBox != null)
            {
                vortex3rdCheckBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(toggleButton_PreviewMouseLeftButtonDown);
            }
        }

        /// <summary>
        /// Repeats the Loaded lookups with the same names and removes each handler. A name that
        /// differs between the two methods would leave that control's handler attached.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            var ui = (FrameworkElement)sender;
            // Delegate equality on target and method lets each "-=" with a new delegate remove the
            // handler added during load.
            var strength1Editor = ui.FindName("Strength1ValueEditor") as ValueEditor;
            if (strength1Editor != null)
            {
                strength1Editor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                strength1Editor.ValueDragStarted -= new RoutedEventHandler(OnStrength1ValueEditorValueDragStarted);
                strength1Editor.ValueDragCompleted -= new RoutedEventHandler(OnStrength1ValueEditorValueDragCompleted);
            }
            var position1XEditor = ui.FindName("Position1ValueXEditor") as ValueEditor;
            if (position1XEditor != null)
            {
                position1XEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position1XEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition1ValueXEditorValueDragStarted);
                position1XEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition1ValueXEditorValueDragCompleted);
            }
            var position1YEditor = ui.FindName("Position1ValueYEditor") as ValueEditor;
            if (position1YEditor != null)
            {
                position1YEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position1YEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition1ValueYEditorValueDragStarted);
                position1YEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition1ValueYEditorValueDragCompleted);
            }
            var strength2Editor = ui.FindName("Strength2ValueEditor") as ValueEditor;
            if (strength2Editor != null)
            {
                strength2Editor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                strength2Editor.ValueDragStarted -= new RoutedEventHandler(OnStrength2ValueEditorValueDragStarted);
                strength2Editor.ValueDragCompleted -= new RoutedEventHandler(OnStrength2ValueEditorValueDragCompleted);
            }
            var position2XEditor = ui.FindName("Position2ValueXEditor") as ValueEditor;
            if (position2XEditor != null)
            {
                position2XEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position2XEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition2ValueXEditorValueDragStarted);
                position2XEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition2ValueXEditorValueDragCompleted);
            }
            var position2YEditor = ui.FindName("Position2ValueYEditor") as ValueEditor;
            if (position2YEditor != null)
            {
                position2YEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position2YEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition2ValueYEditorValueDragStarted);
                position2YEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition2ValueYEditorValueDragCompleted);
            }
            var strength3Editor = ui.FindName("Strength3ValueEditor") as ValueEditor;
            if (strength3Editor != null)
            {
                strength3Editor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                strength3Editor.ValueDragStarted -= new RoutedEventHandler(OnStrength3ValueEditorValueDragStarted);
                strength3Editor.ValueDragCompleted -= new RoutedEventHandler(OnStrength3ValueEditorValueDragCompleted);
            }
            var position3XEditor = ui.FindName("Position3ValueXEditor") as ValueEditor;
            if (position3XEditor != null)
            {
                position3XEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position3XEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition3ValueXEditorValueDragStarted);
                position3XEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition3ValueXEditorValueDragCompleted);
            }
            var position3YEditor = ui.FindName("Position3ValueYEditor") as ValueEditor;
            if (position3YEditor != null)
            {
                position3YEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
                position3YEditor.ValueDragStarted -= new RoutedEventHandler(OnPosition3ValueYEditorValueDragStarted);
                position3YEditor.ValueDragCompleted -= new RoutedEventHandler(OnPosition3ValueYEditorValueDragCompleted);
            }
            // The thumb is looked up again, not cached. If the template has changed since load,
            // the removal applies to whatever thumb is found now.
            var horizontalSpeedSlider = ui.FindName("HorizontalSpeedValueSlider") as FrameworkElement;
            Thumb horizontalSpeedThumb = null;
            if (horizontalSpeedSlider != null)
            {
                horizontalSpeedThumb = horizontalSpeedSlider.FindChildByName("sliderThumb") as Thumb;
            }
            if (horizontalSpeedThumb != null)
            {
                horizontalSpeedThumb.DragStarted -= new DragStartedEventHandler(horizontalSpeedSliderThumb_DragStarted);
                horizontalSpeedThumb.DragCompleted -= new DragCompletedEventHandler(horizontalSpeedSliderThumb_DragCompleted);
            }
            var verticalSpeedSlider = ui.FindName("VerticalSpeedValueSlider") as FrameworkElement;
            Thumb verticalSpeedThumb = null;
            if (verticalSpeedSlider != null)
            {
                verticalSpeedThumb = verticalSpeedSlider.FindChildByName("sliderThumb") as Thumb;
            }
            if (verticalSpeedThumb != null)
            {
                verticalSpeedThumb.DragStarted -= new DragStartedEventHandler(verticalSpeedValueSliderThumb_DragStarted);
                verticalSpeedThumb.DragCompleted -= new DragCompletedEventHandler(verticalSpeedValueSliderThumb_DragCompleted);
            }
            // Removes the preview mouse handlers added to both switch check boxes.
            var vortex2ndCheckBox = ui.FindName("Vortex2ndNameCheckBox") as ToggleButton;
            if (vortex2ndCheckBox != null)
            {
                vortex2ndCheckBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(toggleButton_PreviewMouseLeftButtonDown);
            }
            var vortex3rdCheckBox = ui.FindName("Vortex3rdNameCheckBox") as ToggleButton;
            if (vortex3rdCheckBox != null)
            {
                vortex3rdCheckBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(toggleButton_PreviewMouseLeftButtonDown);
            }
        }

        /// <summary>
        /// Sets isPartOfAction first, then opens the drag's entry and notifies. While the flag is
        /// set, every Strength1Value set during the drag only writes. For example, dragging from 10
        /// to 40 through 20 and 30 leaves one undo entry, not three.
        /// </summary>
        private void OnStrength1ValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Strength1Value", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the entry first and only then clears the flag. Until this handler runs, setters
        /// that check the flag keep writing without opening entries of their own.
        /// </summary>
        private void OnStrength1ValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Position1 X editor, so all X writes made during the
        /// drag collect in it.
        /// </summary>
        private void OnPosition1ValueXEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position1ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Closes the Position1 X drag entry and returns the setters to one entry per set.
        /// </summary>
        private void OnPosition1ValueXEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens the entry for a drag on the Position1 Y editor, using the same flag-then-Start
        /// order as the other drag handlers.
        /// </summary>
        private void OnPosition1ValueYEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position1ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Position1 Y drag entry, then clears the flag.
        /// </summary>
        private void OnPosition1ValueYEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Strength2 editor.
        /// </summary>
        private void OnStrength2ValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Strength2ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Strength2 drag entry, then clears the flag.
        /// </summary>
        private void OnStrength2ValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Position2 X editor.
        /// </summary>
        private void OnPosition2ValueXEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position2ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Position2 X drag entry, then clears the flag.
        /// </summary>
        private void OnPosition2ValueXEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Position2 Y editor.
        /// </summary>
        private void OnPosition2ValueYEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position2ValueY", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Position2 Y drag entry, then clears the flag.
        /// </summary>
        private void OnPosition2ValueYEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Strength3 editor.
        /// </summary>
        private void OnStrength3ValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Strength3ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Strength3 drag entry, then clears the flag.
        /// </summary>
        private void OnStrength3ValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Position3 X editor.
        /// </summary>
        private void OnPosition3ValueXEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position3ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Position3 X drag entry, then clears the flag.
        /// </summary>
        private void OnPosition3ValueXEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one entry for a drag on the Position3 Y editor.
        /// </summary>
        private void OnPosition3ValueYEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Position3ValueY", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the Position3 Y drag entry, then clears the flag.
        /// </summary>
        private void OnPosition3ValueYEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Runs when the horizontal slider's thumb is grabbed. It sets the flag before opening the
        /// entry, so the value ticks that follow are only written. The event arguments are not
        /// used.
        /// </summary>
        private void horizontalSpeedSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("HorizontalSpeedValue", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Runs when the thumb is released. It commits the single entry for the whole drag and then
        /// clears the flag.
        /// </summary>
        private void horizontalSpeedSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// The vertical slider's thumb drag starts one grouped entry, in the same order as the
        /// horizontal one.
        /// </summary>
        private void verticalSpeedValueSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("VerticalSpeedValue", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the vertical slider's drag entry, then clears the flag.
        /// </summary>
        private void verticalSpeedValueSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Only a "Value" change on slot 2 is forwarded. Changes reported under other names are
        /// ignored, so the label and range members are not re-raised by this handler.
        /// </summary>
        private void PropertyStrength1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Strength1Value");
                    break;
            }
        }

        /// <summary>
        /// The underlying position property reports one "Value" change for both coordinates, so it
        /// is raised as a change of both X and Y.
        /// </summary>
        private void PropertyPosition1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Position1ValueX");
                    OnPropertyChanged("Position1ValueY");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 0 "Value" change so that the second vortex check box updates.
        /// </summary>
        private void PropertyVortex2nd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Vortex2ndValue");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 4 "Value" change to Strength2Value. Other names are ignored.
        /// </summary>
        private void PropertyStrength2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Strength2Value");
                    break;
            }
        }

        /// <summary>
        /// Like Position1, slot 5 reports one "Value" change, so both bound coordinates are
        /// refreshed.
        /// </summary>
        private void PropertyPosition2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Position2ValueX");
                    OnPropertyChanged("Position2ValueY");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 1 "Value" change so that the third vortex check box updates.
        /// </summary>
        private void PropertyVortex3rd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Vortex3rdValue");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 6 "Value" change to Strength3Value.
        /// </summary>
        private void PropertyStrength3_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Strength3Value");
                    break;
            }
        }

        /// <summary>
        /// Slot 7 reports one "Value" change, so both X and Y are re-raised.
        /// </summary>
        private void PropertyPosition3_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Position3ValueX");
                    OnPropertyChanged("Position3ValueY");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 8 "Value" change so the horizontal slider reflects it.
        /// </summary>
        private void PropertyHorizontalSpeed_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("HorizontalSpeedValue");
                    break;
            }
        }

        /// <summary>
        /// Forwards a slot 9 "Value" change so the vertical slider reflects it.
        /// </summary>
        private void PropertyVerticalSpeed_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("VerticalSpeedValue");
                    break;
            }
        }
    }
}
