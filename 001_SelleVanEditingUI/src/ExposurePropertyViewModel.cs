/*
 * Provides bindings over the first two properties of one effect: index 0 is an FXPropertyBool for
 * auto exposure, and index 1 is an FXPropertyLong for gamma with min, max and step. Each
 * auto-exposure write always forms its own undo transaction. Gamma follows the drag pattern: a
 * GammaValueEditor drag opens one transaction, and isPartOfAction makes the gamma writes during
 * the drag join it until the drag ends. Model Value changes are passed on as AutoExposureValue and
 * GammaValue; those listeners are attached in the constructor and on template load, and removed on
 * unload.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using SelleVan.Common;

using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Properties[0] must be an FXPropertyBool and Properties[1] an FXPropertyLong; otherwise the
	/// as cast yields null and the member access throws.
	/// </summary>
	public sealed class ExposurePropertyViewModel : PropertyBaseViewModel
	{
		#region Private Fields

		/// <summary>
		/// Source of both values; each getter reads through it again on every access.
		/// </summary>
		private EffectItemViewModel effectItem;

		#endregion Private Fields

		#region Constructors

		/// <summary>
		/// Attaching the model listeners here lets changes be passed on before any template has
		/// loaded.
		/// </summary>
		public ExposurePropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
			: base(propertyEffectItem)
		{
			this.effectItem = effectItem;

			(effectItem.EffectProperty.Properties[0] as FXPropertyBool).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyAutoExposure_PropertyChanged);
			(effectItem.EffectProperty.Properties[1] as FXPropertyLong).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyGamma_PropertyChanged);
		}

		#endregion Constructors

		#region Public properties

		public string AutoExposureName
		{
			// Adds a colon for display, so a model name of "Auto" reads "Auto:".
			get { return (effectItem.EffectProperty.Properties[0] as FXPropertyBool).Name + ":"; }
		}

		public bool AutoExposureValue
		{
			get { return (this.effectItem.EffectProperty.Properties[0] as FXPropertyBool).Value; }
			set
			{
				// There is no isPartOfAction test here, so each change is one Start, notify, write
				// and Commit sequence, and an equal value skips all of it.
				if (this.AutoExposureValue != value)
				{
                    this.History.Start("AutoExposureValue", this.GetEffectPropertiesChangedAction(), true);
                    this.NotifyStartPropertyChange();

                    (this.effectItem.EffectProperty.Properties[0] as FXPropertyBool).Value = value;

                    this.History.Commit();
				}
			}
		}

		public string GammaName
		{
			get { return (effectItem.EffectProperty.Properties[1] as FXPropertyLong).Name + ":"; }
		}

		public int GammaMax
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).Max; }
		}

		public int GammaMin
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).Min; }
		}

		/// <summary>
		/// Step, like Min and Max, is read from the model on each access, and this class raises no
		/// change notice for it.
		/// </summary>
		public int GammaStep
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).Step; }
		}

		public int GammaValue
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).Value; }
			set
			{
				if (this.GammaValue != value)
				{
					// Outside a gamma drag, this write is its own undo step; inside one, the
					// transaction opened by OnGammaValueEditorValueDragStarted covers it.
					if (!this.isPartOfAction)
					{
						this.History.Start("GammaValue", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}					

					(this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).Value = value;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		#endregion Public properties

		#region IDisposable

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion IDisposable

		#region Overriden methods

		/// <summary>
		/// Wires the check box's preview left-button press and the gamma editor. It then
		/// re-attaches the model listeners with remove-then-add, so each stays attached exactly
		/// once whether or not an earlier subscription is still present.
		/// </summary>
		protected override void OnDataTypeUILoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			// FindName runs twice for the same name; the null test makes a template without the
			// check box skip the handler instead of throwing on the second call.
			if ((dataUITemplate.FindName("AutoExposureNameCheckBox") as ToggleButton) != null)
				(dataUITemplate.FindName("AutoExposureNameCheckBox") as ToggleButton).PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.toggleButton_PreviewMouseLeftButtonDown);

			ValueEditor gammaValueEditor = dataUITemplate.FindName("GammaValueEditor") as ValueEditor;
			if (gammaValueEditor != null)
			{
				gammaValueEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				gammaValueEditor.ValueDragStarted += new RoutedEventHandler(this.OnGammaValueEditorValueDragStarted);
				gammaValueEditor.ValueDragCompleted += new RoutedEventHandler(this.OnGammaValueEditorValueDragCompleted);
			}

			(this.effectItem.EffectProperty.Properties[0] as FXPropertyBool).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyAutoExposure_PropertyChanged);
			(this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyGamma_PropertyChanged);
			(this.effectItem.EffectProperty.Properties[0] as FXPropertyBool).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyAutoExposure_PropertyChanged);
			(this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyGamma_PropertyChanged);
		}

		/// <summary>
		/// Besides the UI handlers, this also drops the model listeners, so the panel stops
		/// refreshing until it is loaded again.
		/// </summary>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			if ((dataUITemplate.FindName("AutoExposureNameCheckBox") as ToggleButton) != null)
				(dataUITemplate.FindName("AutoExposureNameCheckBox") as ToggleButton).PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this.toggleButton_PreviewMouseLeftButtonDown);

			// These new delegate instances match the ones added on load, because delegate equality
			// compares the target and the method.
			ValueEditor gammaValueEditor = dataUITemplate.FindName("GammaValueEditor") as ValueEditor;
			if (gammaValueEditor != null)
			{
				gammaValueEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				gammaValueEditor.ValueDragStarted -= new RoutedEventHandler(this.OnGammaValueEditorValueDragStarted);
				gammaValueEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnGammaValueEditorValueDragCompleted);
			}

			(this.effectItem.EffectProperty.Properties[0] as FXPropertyBool).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyAutoExposure_PropertyChanged);
			(this.effectItem.EffectProperty.Properties[1] as FXPropertyLong).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyGamma_PropertyChanged);
		}

		#endregion Overriden methods

		#region Editor Events

		/// <summary>
		/// Sets isPartOfAction before Start so GammaValue writes during the drag skip their own
		/// transactions; AutoExposureValue ignores the flag.
		/// </summary>
		private void OnGammaValueEditorValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("GammaValue", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		/// <summary>
		/// Commits the one gamma transaction and clears the flag; it depends on the matching drag
		/// start having opened that transaction.
		/// </summary>
		private void OnGammaValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		#endregion Editor Events

		#region FXProperty Events

		/// <summary>
		/// Passes on the bool's Value change as AutoExposureValue; other model property names are
		/// ignored.
		/// </summary>
		private void PropertyAutoExposure_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("AutoExposureValue");
					break;
			}

		}

		/// <summary>
		/// Passes on gamma's Value change as GammaValue; changes to Min, Max or Step are not passed
		/// on.
		/// </summary>
		private void PropertyGamma_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("GammaValue");
					break;
			}

		}

		#endregion FXProperty Events
	}
}
