/*
 * Exposes the thirteen settings of a film-look effect to a WPF view, each read from a fixed
 * position of effectItem.EffectProperty.Properties. Position 0 is an enum choice, position 1 is a
 * frame choice, and positions 2 to 12 are integer ranges. Getters read straight through to those
 * model objects, so the only data this class keeps is a lazily built thickness list. Setters wrap
 * each change in a History action, except during a value-editor drag, when the drag handlers open
 * one action at drag start and commit it at drag end. Model PropertyChanged events flow back under
 * this class's property names; they are attached in the constructor, re-attached when the view
 * loads and removed when it unloads.
 */
using System.ComponentModel;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities;
using SelleVan.Utilities.UndoRedo;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Every member indexes Properties by position, so the order of the effect's property list is a
    /// precondition. If a position holds another type, the as cast yields null and the member
    /// access after it throws NullReferenceException. The mapping is: 0 Scheme, 1 Vignette, 2
    /// Grain, 3 SchemeIntensity, 4 Dust, 5 Hair, 6 Stain, 7 DirtIntensity, 8 Amount, 9 Thickness,
    /// 10 ScratchesIntensity, 11 Flicker, 12 FrameJitter.
    /// </summary>
    public sealed class FilmLookPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// The effect whose property list backs every member; it is assigned in the constructor and
        /// never replaced.
        /// </summary>
        private EffectItemViewModel effectItem;
        /// <summary>
        /// Cache for ThicknessItems: null until the first read, then filled by GenerateItems and
        /// kept.
        /// </summary>
        private List<int> thicknessItems;

        /// <summary>
        /// effectItem supplies the data, while propertyEffectItem goes only to the base
        /// constructor. Subscribing here means model changes are forwarded even before any view has
        /// loaded.
        /// </summary>
        public FilmLookPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            // Each subscription below pairs a position with the handler that raises the matching
            // view-model property. These index/handler pairs must stay identical to the ones in
            // OnDataTypeUILoaded and OnDataTypeUIUnLoaded. Otherwise a handler could be left
            // attached or never removed.
            this.effectItem = effectItem;
            (effectItem.EffectProperty.Properties[2] as DataModel).PropertyChanged += PropertyGrain_PropertyChanged;
            (effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged += PropertyScheme_PropertyChanged;
            (effectItem.EffectProperty.Properties[3] as DataModel).PropertyChanged += PropertySchemeIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged += PropertyDust_PropertyChanged;
            (effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged += PropertyHair_PropertyChanged;
            (effectItem.EffectProperty.Properties[6] as DataModel).PropertyChanged += PropertyStain_PropertyChanged;
            (effectItem.EffectProperty.Properties[7] as DataModel).PropertyChanged += PropertyDirtIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[8] as DataModel).PropertyChanged += PropertyAmount_PropertyChanged;
            (effectItem.EffectProperty.Properties[9] as DataModel).PropertyChanged += PropertyThickness_PropertyChanged;
            (effectItem.EffectProperty.Properties[10] as DataModel).PropertyChanged += PropertyScratchesIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[11] as DataModel).PropertyChanged += PropertyFlicker_PropertyChanged;
            (effectItem.EffectProperty.Properties[12] as DataModel).PropertyChanged += PropertyFrameJitter_PropertyChanged;
            (effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged += PropertyVignette_PropertyChanged;
        }

        /// <summary>
        /// Label text is the model's Name with a colon appended, so a name of Grain becomes Grain:.
        /// It is recomputed on every read.
        /// </summary>
        public string GrainName
        {
            get { return (effectItem.EffectProperty.Properties[2] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Range bounds and step for the Grain editor, read live from the FXPropertyLong at
        /// position 2. A model change to them shows on the next read, but this class raises no
        /// notification for it.
        /// </summary>
        public int GrainMax
        {
            get { return (effectItem.EffectProperty.Properties[2] as FXPropertyLong).Max; }
        }
        public int GrainMin
        {
            get { return (effectItem.EffectProperty.Properties[2] as FXPropertyLong).Min; }
        }
        public int GrainStep
        {
            get { return (effectItem.EffectProperty.Properties[2] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Reads the current model value at position 2; no bounds check is made here or in the
        /// setter.
        /// </summary>
        public int GrainValue
        {
            get { return (effectItem.EffectProperty.Properties[2] as FXPropertyLong).Value; }
            // The setter pattern below is shared by every range value: an equality guard, a flag
            // check, then Start, NotifyStartPropertyChange, the model write and Commit.
            set
            {
                // An equal write returns at once. A binding that writes back the current value
                // therefore opens no history action and leaves the model untouched.
                if (GrainValue != value)
                {
                    // The inherited isPartOfAction flag is true only between
                    // OnValueEditorValueDragStarted and OnValueEditorValueDragCompleted. While it
                    // is set, the drag owns the open action, and each intermediate value joins
                    // that action instead of making its own entry.
                    if (!isPartOfAction)
                    {
                        // Start runs before the model write, so the action from
                        // GetEffectPropertiesChangedAction is opened while the old value is still
                        // in place. The key names the edited property.
                        History.Start("GrainValue", GetEffectPropertiesChangedAction());
                        // Called after Start and before the write, the same order the drag-start
                        // handler uses.
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[2] as FXPropertyLong).Value = value;
                    // Both checks read the same flag, which nothing changes in between, so Start
                    // and Commit either both run or both are skipped.
                    if (!isPartOfAction)
                    {
                        // Commit closes the action opened above. No OnPropertyChanged call is made
                        // here; a GrainValue notification arrives only through
                        // PropertyGrain_PropertyChanged when the model reports Value.
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for the enum at position 0, built the same way as GrainName.
        /// </summary>
        public string SchemeName
        {
            get { return (effectItem.EffectProperty.Properties[0] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Selected position in SchemeItems, taken from the Value of the FXPropertyEnum at position
        /// 0.
        /// </summary>
        public int SchemeIndex
        {
            get { return (effectItem.EffectProperty.Properties[0] as FXPropertyEnum).Value; }
            set
            {
                // An equal selection opens no history action.
                if (SchemeIndex != value)
                {
                    // Unlike the range setters, this one does not check isPartOfAction. No drag
                    // editor is wired for this position in OnDataTypeUILoaded, so every change
                    // opens and commits its own action keyed SchemeIndex.
                    History.Start("SchemeIndex", GetEffectPropertiesChangedAction());
                    NotifyStartPropertyChange();
                    (effectItem.EffectProperty.Properties[0] as FXPropertyEnum).Value = value;
                    // Committed right after the write. The view learns of the change through
                    // PropertyScheme_PropertyChanged when the model reports Value.
                    History.Commit();
                }
            }
        }
        /// <summary>
        /// The option list for the scheme chooser; SchemeIndex is a position in this list.
        /// </summary>
        public IList<string> SchemeItems
        {
            get { return (effectItem.EffectProperty.Properties[0] as FXPropertyEnum).Items; }
        }

        /// <summary>
        /// Label for position 3.
        /// </summary>
        public string SchemeIntensityName
        {
            get { return (effectItem.EffectProperty.Properties[3] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for the editor at position 3, read live from the model.
        /// </summary>
        public int SchemeIntensityMax
        {
            get { return (effectItem.EffectProperty.Properties[3] as FXPropertyLong).Max; }
        }
        public int SchemeIntensityMin
        {
            get { return (effectItem.EffectProperty.Properties[3] as FXPropertyLong).Min; }
        }
        public int SchemeIntensityStep
        {
            get { return (effectItem.EffectProperty.Properties[3] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 3 follows the same guard, flag check and call order as GrainValue.
        /// </summary>
        public int SchemeIntensityValue
        {
            get { return (effectItem.EffectProperty.Properties[3] as FXPropertyLong).Value; }
            set
            {
                if (SchemeIntensityValue != value)
                {
                    // During a drag on SchemeIntensityValueEditor the flag is set, so these writes
                    // fold into the drag's single action, named Value, rather than one keyed
                    // SchemeIntensityValue.
                    if(!isPartOfAction)
                    {
                        History.Start("SchemeIntensityValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[3] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        // Reached only when the action was opened above, outside a drag.
                        History.Commit();
                    }
                }
            }
        }
        
        /// <summary>
        /// Label for position 4.
        /// </summary>
        public string DustName
        {
            get { return (effectItem.EffectProperty.Properties[4] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for the Dust editor at position 4.
        /// </summary>
        public int DustMax
        {
            get { return (effectItem.EffectProperty.Properties[4] as FXPropertyLong).Max; }
        }
        public int DustMin
        {
            get { return (effectItem.EffectProperty.Properties[4] as FXPropertyLong).Min; }
        }
        public int DustStep
        {
            get { return (effectItem.EffectProperty.Properties[4] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 4. If DustValue is 10 and the view writes 10, nothing happens. Writing 12
        /// outside a drag yields exactly one action keyed DustValue.
        /// </summary>
        public int DustValue
        {
            get { return (effectItem.EffectProperty.Properties[4] as FXPropertyLong).Value; }
            set
            {
                if (DustValue != value)
                {
                    // Inside a drag only the model write below runs.
                    if (!isPartOfAction)
                    {
                        History.Start("DustValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[4] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 5.
        /// </summary>
        public string HairName
        {
            get { return (effectItem.EffectProperty.Properties[5] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 5, read live.
        /// </summary>
        public int HairMax
        {
            get { return (effectItem.EffectProperty.Properties[5] as FXPropertyLong).Max; }
        }
        public int HairMin
        {
            get { return (effectItem.EffectProperty.Properties[5] as FXPropertyLong).Min; }
        }
        public int HairStep
        {
            get { return (effectItem.EffectProperty.Properties[5] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 5, using the same setter pattern as GrainValue.
        /// </summary>
        public int HairValue
        {
            get { return (effectItem.EffectProperty.Properties[5] as FXPropertyLong).Value; }
            set
            {
                if (HairValue != value)
                {
                    // Outside a drag, Start and Commit bracket the single write. Inside one, the
                    // write joins the drag's action.
                    if (!isPartOfAction)
                    {
                        History.Start("HairValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[5] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 6.
        /// </summary>
        public string StainName
        {
            get { return (effectItem.EffectProperty.Properties[6] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 6.
        /// </summary>
        public int StainMax
        {
            get { return (effectItem.EffectProperty.Properties[6] as FXPropertyLong).Max; }
        }
        public int StainMin
        {
            get { return (effectItem.EffectProperty.Properties[6] as FXPropertyLong).Min; }
        }
        public int StainStep
        {
            get { return (effectItem.EffectProperty.Properties[6] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 6, using the same setter pattern as GrainValue.
        /// </summary>
        public int StainValue
        {
            get { return (effectItem.EffectProperty.Properties[6] as FXPropertyLong).Value; }
            set
            {
                if (StainValue != value)
                {
                    // The flag is shared by all editors. A drag on any of them makes this setter
                    // skip its own history action too.
                    if (!isPartOfAction)
                    {
                        History.Start("StainValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[6] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 7.
        /// </summary>
        public string DirtIntensityName
        {
            get { return (effectItem.EffectProperty.Properties[7] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 7.
        /// </summary>
        public int DirtIntensityMax
        {
            get { return (effectItem.EffectProperty.Properties[7] as FXPropertyLong).Max; }
        }
        public int DirtIntensityMin
        {
            get { return (effectItem.EffectProperty.Properties[7] as FXPropertyLong).Min; }
        }
        public int DirtIntensityStep
        {
            get { return (effectItem.EffectProperty.Properties[7] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 7, using the same setter pattern as GrainValue.
        /// </summary>
        public int DirtIntensityValue
        {
            get { return (effectItem.EffectProperty.Properties[7] as FXPropertyLong).Value; }
            set
            {
                if (DirtIntensityValue != value)
                {
                    if (!isPartOfAction)
                    {
                        // The key DirtIntensityValue is used only for changes made outside a drag.
                        History.Start("DirtIntensityValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[7] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 8.
        /// </summary>
        public string AmountName
        {
            get { return (effectItem.EffectProperty.Properties[8] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 8.
        /// </summary>
        public int AmountMax
        {
            get { return (effectItem.EffectProperty.Properties[8] as FXPropertyLong).Max; }
        }
        public int AmountMin
        {
            get { return (effectItem.EffectProperty.Properties[8] as FXPropertyLong).Min; }
        }
        public int AmountStep
        {
            get { return (effectItem.EffectProperty.Properties[8] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 8, using the same setter pattern as GrainValue.
        /// </summary>
        public int AmountValue
        {
            get { return (effectItem.EffectProperty.Properties[8] as FXPropertyLong).Value; }
            set
            {
                if (AmountValue != value)
                {
                    if (!isPartOfAction)
                    {
                        // Start, NotifyStartPropertyChange and the write keep the same order as in
                        // every other setter, so undo sees a consistent sequence.
                        History.Start("AmountValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[8] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 9.
        /// </summary>
        public string ThicknessName
        {
            get { return (effectItem.EffectProperty.Properties[9] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// No Max, Min or Step members exist for position 9. The view gets the allowed values from
        /// ThicknessItems instead.
        /// </summary>
        public int ThicknessValue
        {
            get { return (effectItem.EffectProperty.Properties[9] as FXPropertyLong).Value; }
            set
            {
                if (ThicknessValue != value)
                {
                    // Checks the drag flag like the range setters, although no editor for this
                    // position is wired for drag events in OnDataTypeUILoaded.
                    if (!isPartOfAction)
                    {
                        History.Start("ThicknessValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[9] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        // Commits only the action this setter opened.
                        History.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Chooser values for position 9, built from its Min and Max on first read.
        /// </summary>
        public IList<int> ThicknessItems
        {
            get 
            {
                // Built once. Later reads return the cached list even if the model's Min or Max
                // has changed since.
                if (thicknessItems == null)
                {
                    GenerateItems();
                }
                return thicknessItems; 
            }
        }

        /// <summary>
        /// Fills thicknessItems with consecutive integers, inclusive at both ends. For example, Min
        /// 1 and Max 5 give 1, 2, 3, 4, 5, and Min equal to Max gives one item. Min above Max
        /// leaves the list empty, so ThicknessItems still returns a non-null list.
        /// </summary>
        private void GenerateItems()
        {
            // A new list is created on each call, so a second call replaces the list rather than
            // appending to it.
            thicknessItems = new List<int>();
            int min = (effectItem.EffectProperty.Properties[9] as FXPropertyLong).Min;
            int max = (effectItem.EffectProperty.Properties[9] as FXPropertyLong).Max;
            // Step is not used here; every integer in the range is listed.
            for (int i = min; i <= max; i++)
            {
                thicknessItems.Add(i);
            }
        }

        /// <summary>
        /// Label for position 10.
        /// </summary>
        public string ScratchesIntensityName
        {
            get { return (effectItem.EffectProperty.Properties[10] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 10.
        /// </summary>
        public int ScratchesIntensityMax
        {
            get { return (effectItem.EffectProperty.Properties[10] as FXPropertyLong).Max; }
        }
        public int ScratchesIntensityMin
        {
            get { return (effectItem.EffectProperty.Properties[10] as FXPropertyLong).Min; }
        }
        public int ScratchesIntensityStep
        {
            get { return (effectItem.EffectProperty.Properties[10] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 10, using the same setter pattern as GrainValue.
        /// </summary>
        public int ScratchesIntensityValue
        {
            get { return (effectItem.EffectProperty.Properties[10] as FXPropertyLong).Value; }
            set 
            {
                if (ScratchesIntensityValue != value)
                {
                    // A drag on ScratchesIntensityValueEditor sets the flag, so these writes fold
                    // into that drag's action.
                    if (!isPartOfAction)
                    {
                        History.Start("ScratchesIntensityValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[10] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 11.
        /// </summary>
        public string FlickerName
        {
            get { return (effectItem.EffectProperty.Properties[11] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 11.
        /// </summary>
        public int FlickerMax
        {
            get { return (effectItem.EffectProperty.Properties[11] as FXPropertyLong).Max; }
        }
        public int FlickerMin
        {
            get { return (effectItem.EffectProperty.Properties[11] as FXPropertyLong).Min; }
        }
        public int FlickerStep
        {
            get { return (effectItem.EffectProperty.Properties[11] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 11, using the same setter pattern as GrainValue.
        /// </summary>
        public int FlickerValue
        {
            get { return (effectItem.EffectProperty.Properties[11] as FXPropertyLong).Value; }
            set
            {
                if (FlickerValue != value)
                {
                    // Writes arriving mid-drag skip Start and Commit.
                    if (!isPartOfAction)
                    {
                        History.Start("FlickerValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[11] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Label for position 12.
        /// </summary>
        public string FrameJitterName
        {
            get { return (effectItem.EffectProperty.Properties[12] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Bounds and step for position 12.
        /// </summary>
        public int FrameJitterMax
        {
            get { return (effectItem.EffectProperty.Properties[12] as FXPropertyLong).Max; }
        }
        public int FrameJitterMin
        {
            get { return (effectItem.EffectProperty.Properties[12] as FXPropertyLong).Min; }
        }
        public int FrameJitterStep
        {
            get { return (effectItem.EffectProperty.Properties[12] as FXPropertyLong).Step; }
        }
        /// <summary>
        /// Position 12, using the same setter pattern as GrainValue.
        /// </summary>
        public int FrameJitterValue
        {
            get { return (effectItem.EffectProperty.Properties[12] as FXPropertyLong).Value; }
            set
            {
                if (FrameJitterValue != value)
                {
                    if (!isPartOfAction)
                    {
                        // The key FrameJitterValue applies only outside a drag.
                        History.Start("FrameJitterValue", GetEffectPropertiesChangedAction());
                        NotifyStartPropertyChange();
                    }
                    (effectItem.EffectProperty.Properties[12] as FXPropertyLong).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }
        
        /// <summary>
        /// Label for the frame choice at position 1.
        /// </summary>
        public string VignetteName
        {
            get { return (effectItem.EffectProperty.Properties[1] as FXProperty).Name + ":"; }
        }
        /// <summary>
        /// Reads ValueIndex, not Value, of the FXPropertyFrame at position 1; it is a position in
        /// VignetteItems.
        /// </summary>
        public int VignetteIndex
        {
            get { return (effectItem.EffectProperty.Properties[1] as FXPropertyFrame).ValueIndex; }
            set
            {
                // An equal index opens no history action.
                if (VignetteIndex != value)
                {
                    // Like SchemeIndex, there is no flag check, so each change is its own action
                    // keyed VignetteIndex.
                    History.Start("VignetteIndex", GetEffectPropertiesChangedAction());
                    NotifyStartPropertyChange();
                    (effectItem.EffectProperty.Properties[1] as FXPropertyFrame).ValueIndex = value;
                    // The view is updated through PropertyVignette_PropertyChanged, which listens
                    // for ValueIndex.
                    History.Commit();
                }
            }
        }
        /// <summary>
        /// The option list for the vignette chooser, read from the same frame property as
        /// VignetteIndex.
        /// </summary>
        public IList<string> VignetteItems
        {
            get { return (effectItem.EffectProperty.Properties[1] as FXPropertyFrame).Items; }
        }


        /// <summary>
        /// Adds nothing to the base disposal. The model subscriptions from the constructor are
        /// removed only in OnDataTypeUIUnLoaded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs when the view loads, with that view as sender. It attaches the pre-edit and drag
        /// handlers to each of the ten named value editors it can find. It then removes and re-adds
        /// every model subscription, so each handler stays attached once however many times the
        /// view loads, and subscriptions dropped by an earlier unload come back.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            // If sender is not a FrameworkElement, dataTypeUI is null and the first FindName call
            // throws NullReferenceException.
            var dataTypeUI = sender as FrameworkElement;

            // Event Attachments, usually for attaching Value Editors usage history event handling                                      
            // GrainValueEditor
            var GrainValueEditor_ValueEditor = dataTypeUI.FindName("GrainValueEditor") as ValueEditor;
            // FindName gives null when the view has no element of that name, and the as cast gives
            // null when the element is not a ValueEditor. Either way the editor is skipped, so a
            // view may leave out any of these controls.
            if (GrainValueEditor_ValueEditor != null)
            {
                // The same three handlers serve every editor and none of them reads sender, so all
                // editors share one drag flag and one open action.
                GrainValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                // Drag start and drag completion must both be attached. A start without its
                // completion would leave the flag set and the action open.
                GrainValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                GrainValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // SchemeIntensityValueEditor
            var SchemeIntensityValueEditor_ValueEditor = dataTypeUI.FindName("SchemeIntensityValueEditor") as ValueEditor;
            // Same wiring for the editor bound to position 3.
            if (SchemeIntensityValueEditor_ValueEditor != null)
            {
                SchemeIntensityValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                SchemeIntensityValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                SchemeIntensityValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // DustValueEditor
            var DustValueEditor_ValueEditor = dataTypeUI.FindName("DustValueEditor") as ValueEditor;
            // Same wiring for the Dust editor.
            if (DustValueEditor_ValueEditor != null)
            {
                DustValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                DustValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                DustValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // HairValueEditor
            var HairValueEditor_ValueEditor = dataTypeUI.FindName("HairValueEditor") as ValueEditor;
            // Same wiring for the Hair editor.
            if (HairValueEditor_ValueEditor != null)
            {
                HairValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                HairValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                HairValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // StainValueEditor
            var StainValueEditor_ValueEditor = dataTypeUI.FindName("StainValueEditor") as ValueEditor;
            // Same wiring for the Stain editor.
            if (StainValueEditor_ValueEditor != null)
            {
                StainValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                StainValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                StainValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // DirtIntensityValueEditor
            var DirtIntensityValueEditor_ValueEditor = dataTypeUI.FindName("DirtIntensityValueEditor") as ValueEditor;
            // Same wiring for the DirtIntensity editor.
            if (DirtIntensityValueEditor_ValueEditor != null)
            {
                DirtIntensityValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                DirtIntensityValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                DirtIntensityValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // AmountValueEditor
            var AmountValueEditor_ValueEditor = dataTypeUI.FindName("AmountValueEditor") as ValueEditor;
            // Same wiring for the Amount editor.
            if (AmountValueEditor_ValueEditor != null)
            {
                AmountValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                AmountValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                AmountValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // ScratchesIntensityValueEditor
            var ScratchesIntensityValueEditor_ValueEditor = dataTypeUI.FindName("ScratchesIntensityValueEditor") as ValueEditor;
            // Same wiring for the ScratchesIntensity editor.
            if (ScratchesIntensityValueEditor_ValueEditor != null)
            {
                ScratchesIntensityValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                ScratchesIntensityValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                ScratchesIntensityValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // FlickerValueEditor
            var FlickerValueEditor_ValueEditor = dataTypeUI.FindName("FlickerValueEditor") as ValueEditor;
            // Same wiring for the Flicker editor.
            if (FlickerValueEditor_ValueEditor != null)
            {
                FlickerValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                FlickerValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                FlickerValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }
            // FrameJitterValueEditor
            var FrameJitterValueEditor_ValueEditor = dataTypeUI.FindName("FrameJitterValueEditor") as ValueEditor;
            // Last editor wired. The model subscriptions are refreshed after this, using the same
            // index/handler pairs as the constructor.
            if (FrameJitterValueEditor_ValueEditor != null)
            {
                FrameJitterValueEditor_ValueEditor.PreValueEdit += OnPreValueEdit;
                FrameJitterValueEditor_ValueEditor.ValueDragStarted += OnValueEditorValueDragStarted;
                FrameJitterValueEditor_ValueEditor.ValueDragCompleted += OnValueEditorValueDragCompleted;
            }

            (effectItem.EffectProperty.Properties[2] as DataModel).PropertyChanged -= PropertyGrain_PropertyChanged;
            (effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged -= PropertyScheme_PropertyChanged;
            (effectItem.EffectProperty.Properties[3] as DataModel).PropertyChanged -= PropertySchemeIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged -= PropertyDust_PropertyChanged;
            (effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged -= PropertyHair_PropertyChanged;
            (effectItem.EffectProperty.Properties[6] as DataModel).PropertyChanged -= PropertyStain_PropertyChanged;
            (effectItem.EffectProperty.Properties[7] as DataModel).PropertyChanged -= PropertyDirtIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[8] as DataModel).PropertyChanged -= PropertyAmount_PropertyChanged;
            (effectItem.EffectProperty.Properties[9] as DataModel).PropertyChanged -= PropertyThickness_PropertyChanged;
            (effectItem.EffectProperty.Properties[10] as DataModel).PropertyChanged -= PropertyScratchesIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[11] as DataModel).PropertyChanged -= PropertyFlicker_PropertyChanged;
            (effectItem.EffectProperty.Properties[12] as DataModel).PropertyChanged -= PropertyFrameJitter_PropertyChanged;
            (effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged -= PropertyVignette_PropertyChanged;
            (effectItem.EffectProperty.Properties[2] as DataModel).PropertyChanged += PropertyGrain_PropertyChanged;
            (effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged += PropertyScheme_PropertyChanged;
            (effectItem.EffectProperty.Properties[3] as DataModel).PropertyChanged += PropertySchemeIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged += PropertyDust_PropertyChanged;
            (effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged += PropertyHair_PropertyChanged;
            (effectItem.EffectProperty.Properties[6] as DataModel).PropertyChanged += PropertyStain_PropertyChanged;
            (effectItem.EffectProperty.Properties[7] as DataModel).PropertyChanged += PropertyDirtIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[8] as DataModel).PropertyChanged += PropertyAmount_PropertyChanged;
            (effectItem.EffectProperty.Properties[9] as DataModel).PropertyChanged += PropertyThickness_PropertyChanged;
            (effectItem.EffectProperty.Properties[10] as DataModel).PropertyChanged += PropertyScratchesIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[11] as DataModel).PropertyChanged += PropertyFlicker_PropertyChanged;
            (effectItem.EffectProperty.Properties[12] as DataModel).PropertyChanged += PropertyFrameJitter_PropertyChanged;
            (effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged += PropertyVignette_PropertyChanged;
        }

        /// <summary>
        /// Detaches exactly the handlers attached in OnDataTypeUILoaded, looking up the same names,
        /// and then removes the PropertyChanged subscriptions. Until the view loads again, changes
        /// to the effect properties no longer update this view model.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            // As in the load handler, a sender that is not a FrameworkElement leaves dataTypeUI
            // null and FindName throws.
            var dataTypeUI = sender as FrameworkElement;

            // Event Detachment                                      
            // GrainValueEditor
            var GrainValueEditor_ValueEditor = dataTypeUI.FindName("GrainValueEditor") as ValueEditor;
            // An editor that is missing from this view is skipped, mirroring the attach step.
            if (GrainValueEditor_ValueEditor != null)
            {
                // Removing a handler that is not attached leaves a delegate-backed event
                // unchanged.
                GrainValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                GrainValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                GrainValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // SchemeIntensityValueEditor
            var SchemeIntensityValueEditor_ValueEditor = dataTypeUI.FindName("SchemeIntensityValueEditor") as ValueEditor;
            if (SchemeIntensityValueEditor_ValueEditor != null)
            {
                SchemeIntensityValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                SchemeIntensityValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                SchemeIntensityValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // DustValueEditor
            var DustValueEditor_ValueEditor = dataTypeUI.FindName("DustValueEditor") as ValueEditor;
            if (DustValueEditor_ValueEditor != null)
            {
                DustValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                DustValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                DustValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // HairValueEditor
            var HairValueEditor_ValueEditor = dataTypeUI.FindName("HairValueEditor") as ValueEditor;
            if (HairValueEditor_ValueEditor != null)
            {
                HairValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                HairValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                HairValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // StainValueEditor
            var StainValueEditor_ValueEditor = dataTypeUI.FindName("StainValueEditor") as ValueEditor;
            if (StainValueEditor_ValueEditor != null)
            {
                StainValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                StainValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                StainValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // DirtIntensityValueEditor
            var DirtIntensityValueEditor_ValueEditor = dataTypeUI.FindName("DirtIntensityValueEditor") as ValueEditor;
            if (DirtIntensityValueEditor_ValueEditor != null)
            {
                DirtIntensityValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                DirtIntensityValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                DirtIntensityValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // AmountValueEditor
            var AmountValueEditor_ValueEditor = dataTypeUI.FindName("AmountValueEditor") as ValueEditor;
            if (AmountValueEditor_ValueEditor != null)
            {
                AmountValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                AmountValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                AmountValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // ScratchesIntensityValueEditor
            var ScratchesIntensityValueEditor_ValueEditor = dataTypeUI.FindName("ScratchesIntensityValueEditor") as ValueEditor;
            if (ScratchesIntensityValueEditor_ValueEditor != null)
            {
                ScratchesIntensityValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                ScratchesIntensityValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                ScratchesIntensityValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // FlickerValueEditor
            var FlickerValueEditor_ValueEditor = dataTypeUI.FindName("FlickerValueEditor") as ValueEditor;
            if (FlickerValueEditor_ValueEditor != null)
            {
                FlickerValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                FlickerValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                FlickerValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }
            // FrameJitterValueEditor
            var FrameJitterValueEditor_ValueEditor = dataTypeUI.FindName("FrameJitterValueEditor") as ValueEditor;
            // Last editor detached. The model subscriptions are removed after this, using the same
            // pairs as the attach steps.
            if (FrameJitterValueEditor_ValueEditor != null)
            {
                FrameJitterValueEditor_ValueEditor.PreValueEdit -= OnPreValueEdit;
                FrameJitterValueEditor_ValueEditor.ValueDragStarted -= OnValueEditorValueDragStarted;
                FrameJitterValueEditor_ValueEditor.ValueDragCompleted -= OnValueEditorValueDragCompleted;
            }

            (effectItem.EffectProperty.Properties[2] as DataModel).PropertyChanged -= PropertyGrain_PropertyChanged;
            (effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged -= PropertyScheme_PropertyChanged;
            (effectItem.EffectProperty.Properties[3] as DataModel).PropertyChanged -= PropertySchemeIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged -= PropertyDust_PropertyChanged;
            (effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged -= PropertyHair_PropertyChanged;
            (effectItem.EffectProperty.Properties[6] as DataModel).PropertyChanged -= PropertyStain_PropertyChanged;
            (effectItem.EffectProperty.Properties[7] as DataModel).PropertyChanged -= PropertyDirtIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[8] as DataModel).PropertyChanged -= PropertyAmount_PropertyChanged;
            (effectItem.EffectProperty.Properties[9] as DataModel).PropertyChanged -= PropertyThickness_PropertyChanged;
            (effectItem.EffectProperty.Properties[10] as DataModel).PropertyChanged -= PropertyScratchesIntensity_PropertyChanged;
            (effectItem.EffectProperty.Properties[11] as DataModel).PropertyChanged -= PropertyFlicker_PropertyChanged;
            (effectItem.EffectProperty.Properties[12] as DataModel).PropertyChanged -= PropertyFrameJitter_PropertyChanged;
            (effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged -= PropertyVignette_PropertyChanged;
        }
        
        /// <summary>
        /// Opens one history action named Value for the whole drag and sets the flag so the setters
        /// stop opening their own. For example, dragging Dust from 10 to 20 through 11 to 19 writes
        /// each value into the model but leaves a single action, committed at drag end.
        /// </summary>
        private void OnValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            // Set before the action opens. Every setter that runs from here until drag completion
            // takes the in-drag branch.
            isPartOfAction = true;
            History.Start("Value", GetEffectPropertiesChangedAction());
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Closes the action opened at drag start; the start and completion handlers must run as a
        /// pair.
        /// </summary>
        private void OnValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            // Commit runs first, and only then is the flag cleared, so setters go back to opening
            // their own actions only after the drag's action is closed.
            History.Commit();
            isPartOfAction = false;
        }
                
        /// <summary>
        /// Bridges the model to the view for position 2. Only a Value change is forwarded, as
        /// GrainValue, so bindings re-read the getter. Any other property name is ignored, so bound
        /// Max, Min or Step values are not refreshed by these events.
        /// </summary>
        private void PropertyGrain_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            // A switch with a single case; forwarding another model property means adding a case
            // here.
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("GrainValue");
                    break;
            }
        }
        /// <summary>
        /// The enum at position 0 reports its selection as Value, which maps to SchemeIndex.
        /// </summary>
        private void PropertyScheme_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("SchemeIndex");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 3 as SchemeIntensityValue.
        /// </summary>
        private void PropertySchemeIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("SchemeIntensityValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 4 as DustValue.
        /// </summary>
        private void PropertyDust_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("DustValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 5 as HairValue.
        /// </summary>
        private void PropertyHair_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("HairValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 6 as StainValue.
        /// </summary>
        private void PropertyStain_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("StainValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 7 as DirtIntensityValue.
        /// </summary>
        private void PropertyDirtIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("DirtIntensityValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 8 as AmountValue.
        /// </summary>
        private void PropertyAmount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("AmountValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 9 as ThicknessValue. ThicknessItems is not re-raised,
        /// matching its build-once cache.
        /// </summary>
        private void PropertyThickness_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("ThicknessValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 10 as ScratchesIntensityValue.
        /// </summary>
        private void PropertyScratchesIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("ScratchesIntensityValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 11 as FlickerValue.
        /// </summary>
        private void PropertyFlicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("FlickerValue");
                    break;
            }
        }
        /// <summary>
        /// Forwards Value at position 12 as FrameJitterValue.
        /// </summary>
        private void PropertyFrameJitter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "Value":
                    OnPropertyChanged("FrameJitterValue");
                    break;
            }
        }
        /// <summary>
        /// The frame at position 1 reports ValueIndex, not Value, matching the member that
        /// VignetteIndex reads and writes.
        /// </summary>
        private void PropertyVignette_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                // This is the only handler whose forwarded case is not Value; a Value change at
                // position 1 is ignored.
                case "ValueIndex":
                    OnPropertyChanged("VignetteIndex");
                    break;
            }
        }

    }
}
