/*
 * Builds the property-panel node for a text item. The constructor accepts only a TextItemViewModel
 * and creates one child view model per entry in its TextEffectProperty list. When the data model
 * is a TextItem, the constructor also wraps it in a FontPropertyViewModel. Change notifications
 * from the item view model are relayed to this node, with IsPropertyExpanded renamed to IsExpanded
 * for bindings. Font edits that come back as TextImage changes are written inside a history entry,
 * and SaveSelf stores the current effect under a name taken from a dialog. Dispose detaches both
 * subscriptions and disposes the font view model and every child.
 */
using System;
using System.ComponentModel;
using System.Linq;
using SelleVan.Editing;
using System.Windows;
using SelleVan.AssetsManager;
using SelleVan.Movie.Interface;
using SelleVan.Common;
using SelleVan.Assets.Interface;
using System.Resources;
using SelleVan.NVResources;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI
{
    public class PropertyTextItemViewModel : PropertyItemBaseViewModel
    {
        #region Construct
        public PropertyTextItemViewModel(VisualItemViewModel model, TreeViewItemViewModel parent)
            : base(model, parent)
        {
            // The cast to TextItemViewModel is repeated throughout the class, so any other model
            // is rejected here, before a handler is attached.
            if (!(model is TextItemViewModel))
            {
                throw new NotSupportedException("Create PropertyTextItemViewModel from TextItemViewModel Only.");
            }

            model.PropertyChanged += new PropertyChangedEventHandler(OnTextItemViewModelPropertyChanged);

            for (int i = 0; i < ((TextItemViewModel)model).TextEffectProperty.Properties.Count; ++i)
            {
                // The item ID and index i tie each child to its position in Properties. A null
                // result means no view model was made for that entry, and it is skipped, so
                // Children can be shorter than Properties.
                PropertyBaseViewModel viewModel = ViewModelCreater.CreatePropertyViewModel(((TextItemViewModel)model).ID,
                    i, ((TextItemViewModel)model).TextEffectProperty.Properties[i], this);

                if (viewModel != null)
                {
                    this.Children.Add(viewModel);
                }
            }

            // The text's fill, outline and shadow as the font view model edits them (its gradient and
            // shadow pickers); each change it reports is written to the text's properties.
            TextItem textItem = model.DataModel as TextItem;
            if (textItem != null)
            {
                _fontProperty = new FontPropertyViewModel(textItem);
                // This runs before the handler is attached, so any notification raised while the
                // current values load is not written back as an edit.
                _fontProperty.GetOrignalFontProperties();
                _fontProperty.PropertyChanged += OnFontPropertyChanged;
            }

            // CanExpand depends on the children added above, so bindings are told to re-read it
            // once Children is filled.
            this.OnPropertyChanged("CanExpand");
        }

        private bool _isHideShadowText;

        private FontPropertyViewModel _fontProperty;

        #endregion Construct

        #region Properties
        /// <summary>
        /// GetName
        /// </summary>
        public override string Name
        {
            get
            {
                return Strings.EditingUITextProperty;
            }
        }

        public override bool IsExpanded
        {
            get
            {
                // Besides returning the stored flag, the getter switches the header resources to
                // match it. When CanExpand is false it forces the stored flag back to false, so a
                // node with nothing to expand never reports itself expanded.
                if (((TextItemViewModel)model).IsPropertyExpanded)
                {
                    LoadExpandResource();
                }
                else
                {
                    LoadNormalResource();
                }

                if (CanExpand == false)
                {
                    ((TextItemViewModel)model).IsPropertyExpanded = false;
                }

                return ((TextItemViewModel)model).IsPropertyExpanded;
            }

            set
            {
                // Only a real change is written and announced.
                if (((TextItemViewModel)model).IsPropertyExpanded != value)
                {
                    ((TextItemViewModel)this.model).IsPropertyExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public bool CanExpand
        {
            get
            {
                // Example: no children, or exactly one child that is a TextPropertyViewModel,
                // gives false. Two children of any types give true.
                if (this.Children.Count == 0 ||
                    (this.Children.Count == 1 && this.Children[0] is TextPropertyViewModel))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsHideShadowText
        {
            get
            {
                return _isHideShadowText;
            }
        }

        /// <summary>
        /// Get AssetType
        /// </summary>
        public AssetType AssetType
        {
            get
            {
                return ((TextItemViewModel)model).AssetType;
            }
        }

        #region ICommand
        /// <summary>
        /// Set command for button of Save
        /// </summary>
        public ICommand ISaveSelfCommand
        {
            get
            {
                // A new command bound to this view model is created on every read.
                return new SaveSelfCommand(this);
            }
        }

        #endregion ICommand

        /// <summary>
        /// DataModel's propertychanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string strProperty = e.PropertyName;

            switch (strProperty)
            {               
                // Bindings on this node use IsExpanded, so the model's IsPropertyExpanded is
                // announced under that name. Every other name is forwarded unchanged.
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
        /// <summary>
        /// The text's font settings, whose commands open the gradient and shadow pickers.
        /// </summary>
        public FontPropertyViewModel FontProperty
        {
            get { return _fontProperty; }
        }

        #endregion Properties

        #region Functions
        /// <summary>
        /// A change made in the pickers (TextImage) is written to the text item as one undo step.
        /// </summary>
        private void OnFontPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored. ApplyFontChange must run between Start and Commit
            // so that its writes fall inside the FontAndColor entry.
            if (e.PropertyName == "TextImage")
            {
                this.History.Start("FontAndColor");
                _fontProperty.ApplyFontChange();
                this.History.Commit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed before disposal and the field is cleared, so a second
                // Dispose call skips this block.
                if (_fontProperty != null)
                {
                    _fontProperty.PropertyChanged -= OnFontPropertyChanged;
                    _fontProperty.Dispose();
                    _fontProperty = null;
                }

                // A new delegate over the same instance method compares equal to the one added in
                // the constructor, so this removes that subscription.
                model.PropertyChanged -= new PropertyChangedEventHandler(OnTextItemViewModelPropertyChanged);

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

        /// <summary>
        /// Command for the button of Save
        /// </summary>
        class SaveSelfCommand : ViewModelCommandBase<PropertyTextItemViewModel>
        {
            public SaveSelfCommand(PropertyTextItemViewModel viewModel)
                : base(viewModel)
            { }

            public override void Execute(object parameter)
            {
                viewModel.SaveSelf();
            }
        }
        #endregion ICommand

        private void SaveSelf()
        {
            // Both tracking events are recorded before the dialog opens, so they fire even when
            // the save is cancelled.
            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Save own template", "General", "Editing screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Save text effect to my texts", "Save own template", "Editing screen");

            TextItemViewModel viewModel = model as TextItemViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The last argument is empty here, while the transition node passes its effect asset
            // name. The default name is derived from whether the item is already custom, its asset
            // type, its ID and its name.
            SaveCustomEffectDlg dlg = new SaveCustomEffectDlg(Strings.AssetsManagerGroupMyText, Strings.AssetsTextName, viewModel.AssetType, viewModel.ID, String.Empty);
            dlg.EffectName = CustomEffectHelper.GetDefaultEffectName(viewModel.IsCustom, viewModel.AssetType, viewModel.ID, viewModel.Name, String.Empty);
            bool? bRet = dlg.ShowDialog();
            // Only an explicit true dialog result with a non-empty name leads to a save. A null or
            // false result does nothing.
            if (bRet.HasValue && bRet.Value)
            {
                string strEffectName = dlg.EffectName;
                if (!String.IsNullOrEmpty(strEffectName))
                {
                    try
                    {
                        TextItem textItem = viewModel.DataModel as TextItem;
                        if (textItem != null)
                        {
                            // The save is recorded in the solution-wide history, not this node's
                            // History. Any exception from the save is written to the trace and not
                            // rethrown.
                            EditingViewSolution.Current.History.Start("SaveMyProperties");

                            textItem.SaveMyProperties(strEffectName);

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
