/*
 * Exposes the four crop edges of one effect for binding, reading and writing the first four
 * entries of the effect's property list: index 0 is left, 1 right, 2 top and 3 bottom. Every write
 * goes through the undo history. A single edit gets its own Start/Commit pair. A drag on one of
 * the template's ValueEditor controls opens one transaction when the drag starts, lets each write
 * during the drag skip Start/Commit through isPartOfAction, and commits once when the drag ends.
 * Model changes to Value are passed on as LeftValue, RightValue, TopValue or BottomValue so
 * bindings refresh; those model listeners are attached in the constructor and on template load,
 * and removed on unload.
 */
using System.Windows;

using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Every member needs Properties to hold FXPropertyDouble items at indexes 0 to 3. A missing
	/// index throws, and an item of another type makes the as cast yield null, so the member access
	/// that follows throws.
	/// </summary>
	public sealed class CropPropertyViewModel : PropertyBaseViewModel
	{
		#region Private Fields

		/// <summary>
		/// Holds the effect that backs all four edges; each getter reads through it again on every
		/// access instead of caching a value.
		/// </summary>
		private EffectItemViewModel effectItem;

		#endregion Private Fields

		#region Constructors

		/// <summary>
		/// Uses the base constructor that takes no property, and reaches the crop values through
		/// effectItem instead. Subscribing here lets model changes be passed on even before a
		/// template has loaded.
		/// </summary>
		public CropPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
			: base(propertyEffectItem)
		{
			this.effectItem = effectItem;

			(effectItem.EffectProperty.Properties[0] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropLeft_PropertyChanged);
			(effectItem.EffectProperty.Properties[1] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropRight_PropertyChanged);
			(effectItem.EffectProperty.Properties[2] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropTop_PropertyChanged);
			(effectItem.EffectProperty.Properties[3] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropBottom_PropertyChanged);
		}

		#endregion Constructors

		#region Public properties

		/// <summary>
		/// Min and Max are read from the model on each access. This class raises no change notice
		/// for them, because the model handlers below pass on only Value.
		/// </summary>
		public double LeftMax
		{
			get { return (this.effectItem.EffectProperty.Properties[0] as FXPropertyDouble).Max; }
		}

		public double LeftMin
		{
			get { return (this.effectItem.EffectProperty.Properties[0] as FXPropertyDouble).Min; }
		}

		public double LeftValue
		{
			get { return (this.effectItem.EffectProperty.Properties[0] as FXPropertyDouble).Value; }
			set
			{
				// An equal value returns early, so no empty history entry and no change notice are
				// produced; the test is exact double equality.
				if (this.LeftValue != value)
				{
					// Outside a drag, this single write becomes its own undo step in the order
					// Start, NotifyStartPropertyChange, model write, Commit. During a drag, the
					// transaction opened by the drag handler already covers it, so for example 30
					// intermediate values between drag start and drag end still make one history
					// entry.
					if (!this.isPartOfAction)
					{
						this.History.Start("LeftValue", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}

					(this.effectItem.EffectProperty.Properties[0] as FXPropertyDouble).Value = value;

					// This must pair with the Start above, and both use the same isPartOfAction
					// test, so the flag has to keep its value while the model write runs.
					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		public double RightMax
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Max; }
		}

		public double RightMin
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Min; }
		}

		/// <summary>
		/// Follows the same pattern as LeftValue, on Properties[1] and with its own transaction
		/// name; TopValue and BottomValue do the same on indexes 2 and 3.
		/// </summary>
		public double RightValue
		{
			get { return (this.effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Value; }
			set
			{
				if (this.RightValue != value)
				{
					if (!this.isPartOfAction)
					{
						this.History.Start("RightValue", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}

					(this.effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Value = value;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		public double TopMax
		{
			get { return (this.effectItem.EffectProperty.Properties[2] as FXPropertyDouble).Max; }
		}

		public double TopMin
		{
			get { return (this.effectItem.EffectProperty.Properties[2] as FXPropertyDouble).Min; }
		}

		public double TopValue
		{
			get { return (this.effectItem.EffectProperty.Properties[2] as FXPropertyDouble).Value; }
			set
			{
				if (this.TopValue != value)
				{
					if (!this.isPartOfAction)
					{
						this.History.Start("TopValue", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}

					(this.effectItem.EffectProperty.Properties[2] as FXPropertyDouble).Value = value;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		public double BottomMax
		{
			get { return (this.effectItem.EffectProperty.Properties[3] as FXPropertyDouble).Max; }
		}

		public double BottomMin
		{
			get { return (this.effectItem.EffectProperty.Properties[3] as FXPropertyDouble).Min; }
		}

		public double BottomValue
		{
			get { return (this.effectItem.EffectProperty.Properties[3] as FXPropertyDouble).Value; }
			set
			{
				if (this.BottomValue != value)
				{
					if (!this.isPartOfAction)
					{
						this.History.Start("BottomValue", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}

					(this.effectItem.EffectProperty.Properties[3] as FXPropertyDouble).Value = value;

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
		/// Connects each editor that is found to the undo history. The remove-then-add of the model
		/// listeners at the end keeps one copy of each attached, whether the constructor's
		/// subscription is still in place or an earlier unload removed it.
		/// </summary>
		protected override void OnDataTypeUILoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			// FindName gives null when the template has no element of that name, and the as cast
			// gives null when the element isn't a ValueEditor, so an edge is wired only if its
			// editor is present.
			ValueEditor cropLeftEditor = dataUITemplate.FindName("CropLeftEditor") as ValueEditor;
			if (cropLeftEditor != null)
			{
				// All four editors share the base OnPreValueEdit handler. Only the drag handlers
				// differ per edge, because each one opens a transaction named for its own edge.
				cropLeftEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				cropLeftEditor.ValueDragStarted += new RoutedEventHandler(this.OnCropLeftEditorValueDragStarted);
				cropLeftEditor.ValueDragCompleted += new RoutedEventHandler(this.OnCropLeftEditorValueDragCompleted);
			}

			ValueEditor cropRightEditor = dataUITemplate.FindName("CropRightEditor") as ValueEditor;
			if (cropRightEditor != null)
			{
				cropRightEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				cropRightEditor.ValueDragStarted += new RoutedEventHandler(this.OnCropRightEditorValueDragStarted);
				cropRightEditor.ValueDragCompleted += new RoutedEventHandler(this.OnCropRightEditorValueDragCompleted);
			}

			ValueEditor cropTopEditor = dataUITemplate.FindName("CropTopEditor") as ValueEditor;
			if (cropTopEditor != null)
			{
				cropTopEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				cropTopEditor.ValueDragStarted += new RoutedEventHandler(this.OnCropTopEditorValueDragStarted);
				cropTopEditor.ValueDragCompleted += new RoutedEventHandler(this.OnCropTopEditorValueDragCompleted);
			}

			ValueEditor cropBottomEditor = dataUITemplate.FindName("CropBottomEditor") as ValueEditor;
			if (cropBottomEditor != null)
			{
				cropBottomEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				cropBottomEditor.ValueDragStarted += new RoutedEventHandler(this.OnCropBottomEditorValueDragStarted);
				cropBottomEditor.ValueDragCompleted += new RoutedEventHandler(this.OnCropBottomEditorValueDragCompleted);
			}

			(effectItem.EffectProperty.Properties[0] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropLeft_PropertyChanged);
			(effectItem.EffectProperty.Properties[1] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropRight_PropertyChanged);
			(effectItem.EffectProperty.Properties[2] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropTop_PropertyChanged);
			(effectItem.EffectProperty.Properties[3] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropBottom_PropertyChanged);
			(effectItem.EffectProperty.Properties[0] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropLeft_PropertyChanged);
			(effectItem.EffectProperty.Properties[1] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropRight_PropertyChanged);
			(effectItem.EffectProperty.Properties[2] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropTop_PropertyChanged);
			(effectItem.EffectProperty.Properties[3] as FXPropertyDouble).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropBottom_PropertyChanged);
		}

		/// <summary>
		/// Reverses OnDataTypeUILoaded. Because the model listeners are removed too, LeftValue and
		/// the other edges raise no change notices while the template is unloaded, until the next
		/// load attaches them again.
		/// </summary>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			// New delegate instances still remove the handlers added on load, since delegate
			// equality compares the target and the method.
			ValueEditor cropLeftEditor = dataUITemplate.FindName("CropLeftEditor") as ValueEditor;
			if (cropLeftEditor != null)
			{
				cropLeftEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				cropLeftEditor.ValueDragStarted -= new RoutedEventHandler(this.OnCropLeftEditorValueDragStarted);
				cropLeftEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnCropLeftEditorValueDragCompleted);
			}

			ValueEditor cropRightEditor = dataUITemplate.FindName("CropRightEditor") as ValueEditor;
			if (cropRightEditor != null)
			{
				cropRightEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				cropRightEditor.ValueDragStarted -= new RoutedEventHandler(this.OnCropRightEditorValueDragStarted);
				cropRightEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnCropRightEditorValueDragCompleted);
			}

			ValueEditor cropTopEditor = dataUITemplate.FindName("CropTopEditor") as ValueEditor;
			if (cropTopEditor != null)
			{
				cropTopEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				cropTopEditor.ValueDragStarted -= new RoutedEventHandler(this.OnCropTopEditorValueDragStarted);
				cropTopEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnCropTopEditorValueDragCompleted);
			}

			ValueEditor cropBottomEditor = dataUITemplate.FindName("CropBottomEditor") as ValueEditor;
			if (cropBottomEditor != null)
			{
				cropBottomEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				cropBottomEditor.ValueDragStarted -= new RoutedEventHandler(this.OnCropBottomEditorValueDragStarted);
				cropBottomEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnCropBottomEditorValueDragCompleted);
			}

			(effectItem.EffectProperty.Properties[0] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropLeft_PropertyChanged);
			(effectItem.EffectProperty.Properties[1] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropRight_PropertyChanged);
			(effectItem.EffectProperty.Properties[2] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropTop_PropertyChanged);
			(effectItem.EffectProperty.Properties[3] as FXPropertyDouble).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.PropertyCropBottom_PropertyChanged);
		}

		#endregion Overridedn methods

		#region Editor Events

		/// <summary>
		/// Sets isPartOfAction before opening the transaction, so every LeftValue write the drag
		/// produces joins this one transaction instead of starting its own.
		/// </summary>
		private void OnCropLeftEditorValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("CropLeftValue", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		/// <summary>
		/// Depends on ValueDragStarted having opened the transaction. It commits before clearing
		/// the flag, so writes after the drag go back to making their own transactions.
		/// </summary>
		private void OnCropLeftEditorValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		/// <summary>
		/// The right, top and bottom handler pairs repeat the left-edge pattern, each opening a
		/// transaction under its own name.
		/// </summary>
		private void OnCropRightEditorValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("CropRighttValue", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		private void OnCropRightEditorValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		private void OnCropTopEditorValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("CropTopValue", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		private void OnCropTopEditorValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		private void OnCropBottomEditorValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("CropBottomValue", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		private void OnCropBottomEditorValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		#endregion Editor Events

		#region FXProperty Events

		/// <summary>
		/// Passes on only the model's Value change, renamed to LeftValue so bindings on this view
		/// model refresh; any other model property name falls through the switch and is ignored.
		/// </summary>
		private void PropertyCropLeft_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("LeftValue");
					break;
			}

		}

		/// <summary>
		/// Passes on Value as RightValue; the top and bottom handlers below do the same for
		/// TopValue and BottomValue.
		/// </summary>
		private void PropertyCropRight_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("RightValue");
					break;
			}

		}

		private void PropertyCropTop_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("TopValue");
					break;
			}

		}

		private void PropertyCropBottom_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("BottomValue");
					break;
			}

		}

		#endregion FXProperty Events
	}
}
