/*
 * Presents an anchor point, stored in the model as fractions of the visual part, as pixel values,
 * and offers five preset radio buttons: four corners and the geometric center.
 * CaculateCornerValues works out the corner fractions by comparing the visual part's aspect ratio
 * with the timeline's, with fixed ratios substituted for overscanned 4:3 and 16:9. Checking a
 * preset moves the point there as a single history action. Whenever ValueX or ValueY changes,
 * UpdatePresetButtonStatusFromData recomputes which preset matches, with isFromInput set so the
 * preset callbacks do not write the position back. Drags and preset clicks set isPartOfAction, so
 * the ValueX and ValueY setters skip their own History.Start and Commit and every write lands in
 * one undo step.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.AssetsManager;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Position Property ViewModel
	/// </summary>
	public sealed class AnchorPointPositionPropertyViewModel : PositionPropertyViewModel
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="property">POSIION type property</param>
		/// <param name="propertyEffectItem"> Parent Tree item</param>
		public AnchorPointPositionPropertyViewModel(FXPropertyPosition property, SelleVan.Common.TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
			// Corner fractions must be valid before any preset comparison runs. The method
			// dereferences the PropertyManager from FindParent without a null check, so that
			// parent has to be reachable while the object is being built.
			CaculateCornerValues();
		}

        #region Top left button Property

        /// <summary>
        /// Dependency properties to allow 2-way binding between property UI and property model
        /// </summary>
        public static readonly DependencyProperty IsTopLeftCornerProperty =
            DependencyProperty.Register("IsTopLeftCorner", typeof(bool),
            typeof(AnchorPointPositionPropertyViewModel),
            new UIPropertyMetadata(false, OnIsTopLeftCornerPropertyChanged));

        /// <summary>
        /// Checked state of the top-left preset button. It is written both by two-way binding from
        /// the UI and by UpdatePresetButtonStatus.
        /// </summary>
        public bool IsTopLeftCorner
        {
            get
            {
                return (bool)GetValue(IsTopLeftCornerProperty);
            }
            set
            {
                SetValue(IsTopLeftCornerProperty, value);
            }
        }

        /// <summary>
        /// Acts only when the flag turns true through the UI, not while isFromInput is set. Turning
        /// a preset off leaves the position unchanged. The corner fraction is scaled to whole
        /// pixels by truncation; for example, a Y fraction of 0.125 and a height of 1080 gives 135.
        /// </summary>
        public static void OnIsTopLeftCornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnchorPointPositionPropertyViewModel p = (AnchorPointPositionPropertyViewModel)d;
 
            if ((p.isFromInput == false) && p.IsTopLeftCorner)
			{
                int valueX = (int)(p.topLeftCorner.X * p.FindParent<PropertyManager>().VisualPartWidth);
                int valueY = (int)(p.topLeftCorner.Y * p.FindParent<PropertyManager>().VisualPartHeight);

                // Setting isPartOfAction before History.Start makes the ValueX and ValueY setters
                // skip their own Start and Commit, so both coordinates are undone together as
                // "TopLeftCorner". It is cleared only after Commit.
                p.isPartOfAction = true;
                p.History.Start("TopLeftCorner", p.GetEffectPropertiesChangedAction(), true);

                p.NotifyStartPropertyChange();

                // The pixel values pass through the ValueX and ValueY setters, which divide them
                // back into fractions of the visual part size.
                p.ValueX = valueX;
                p.ValueY = valueY;

                p.History.Commit();

                p.isPartOfAction = false;
            }
        }
        #endregion

        #region Topright button Property

        /// <summary>
        /// Dependency properties to allow 2-way binding between property UI and property model
        /// </summary>
        public static readonly DependencyProperty IsTopRightCornerProperty =
            DependencyProperty.Register("IsTopRightCorner", typeof(bool),
            typeof(AnchorPointPositionPropertyViewModel),
            new UIPropertyMetadata(false, OnIsTopRightCornerPropertyChanged));

        public bool IsTopRightCorner
        {
            get
            {
                return (bool)GetValue(IsTopRightCornerProperty);
            }
            set
            {
                SetValue(IsTopRightCornerProperty, value);
            }
        }

        /// <summary>
        /// Same flow as the top-left callback, using topRightCorner and the history action name
        /// "TopRightCorner".
        /// </summary>
        public static void OnIsTopRightCornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnchorPointPositionPropertyViewModel p = (AnchorPointPositionPropertyViewModel)d;

            if ((p.isFromInput == false) && p.IsTopRightCorner)
            {
                int valueX = (int)(p.topRightCorner.X * p.FindParent<PropertyManager>().VisualPartWidth);
                int valueY = (int)(p.topRightCorner.Y * p.FindParent<PropertyManager>().VisualPartHeight);

                p.isPartOfAction = true;
                p.History.Start("TopRightCorner", p.GetEffectPropertiesChangedAction(), true);

                p.NotifyStartPropertyChange();

                p.ValueX = valueX;
                p.ValueY = valueY;

                p.History.Commit();

                p.isPartOfAction = false;
            }
        }
        #endregion

        #region BottomLeft button Property

        /// <summary>
        /// Dependency properties to allow 2-way binding between property UI and property model
        /// </summary>
        public static readonly DependencyProperty IsBottomLeftCornerProperty =
            DependencyProperty.Register("IsBottomLeftCorner", typeof(bool),
            typeof(AnchorPointPositionPropertyViewModel),
            new UIPropertyMetadata(false, OnIsBottomLeftCornerPropertyChanged));

        public bool IsBottomLeftCorner
        {
            get
            {
                return (bool)GetValue(IsBottomLeftCornerProperty);
            }
            set
            {
                SetValue(IsBottomLeftCornerProperty, value);
            }
        }

        /// <summary>
        /// Same flow as the top-left callback, using bottomLeftCorner and the history action name
        /// "BottomLeftCorner".
        /// </summary>
        public static void OnIsBottomLeftCornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnchorPointPositionPropertyViewModel p = (AnchorPointPositionPropertyViewModel)d;

            if ((p.isFromInput == false) && p.IsBottomLeftCorner)
            {
                int valueX = (int)(p.bottomLeftCorner.X * p.FindParent<PropertyManager>().VisualPartWidth);
                int valueY = (int)(p.bottomLeftCorner.Y * p.FindParent<PropertyManager>().VisualPartHeight);

                p.isPartOfAction = true;
                p.History.Start("BottomLeftCorner", p.GetEffectPropertiesChangedAction(), true);

                p.NotifyStartPropertyChange();

                p.ValueX = valueX;
                p.ValueY = valueY;

                p.History.Commit();

                p.isPartOfAction = false;
            }
        }
        #endregion

        #region BottomRight button Property

        /// <summary>
        /// Dependency properties to allow 2-way binding between property UI and property model
        /// </summary>
        public static readonly DependencyProperty IsBottomRightCornerProperty =
            DependencyProperty.Register("IsBottomRightCorner", typeof(bool),
            typeof(AnchorPointPositionPropertyViewModel),
            new UIPropertyMetadata(false, OnIsBottomRightCornerPropertyChanged));

        public bool IsBottomRightCorner
        {
            get
            {
                return (bool)GetValue(IsBottomRightCornerProperty);
            }
            set
            {
                SetValue(IsBottomRightCornerProperty, value);
            }
        }

        /// <summary>
        /// Same flow as the top-left callback, using bottomRightCorner and the history action name
        /// "BottomRightCorner".
        /// </summary>
        public static void OnIsBottomRightCornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnchorPointPositionPropertyViewModel p = (AnchorPointPositionPropertyViewModel)d;

            if ((p.isFromInput == false) && p.IsBottomRightCorner)
            {
                int valueX = (int)(p.bottomRightCorner.X * p.FindParent<PropertyManager>().VisualPartWidth);
                int valueY = (int)(p.bottomRightCorner.Y * p.FindParent<PropertyManager>().VisualPartHeight);

                p.isPartOfAction = true;
                p.History.Start("BottomRightCorner", p.GetEffectPropertiesChangedAction(), true);

                p.NotifyStartPropertyChange();

                p.ValueX = valueX;
                p.ValueY = valueY;

                p.History.Commit();

                p.isPartOfAction = false;
            }
        }
        #endregion

        #region Geometry button Property

        /// <summary>
        /// Dependency properties to allow 2-way binding between property UI and property model
        /// </summary>
        public static readonly DependencyProperty IsGeometryCenterProperty =
            DependencyProperty.Register("IsGeometryCenter", typeof(bool),
            typeof(AnchorPointPositionPropertyViewModel),
            new UIPropertyMetadata(false, OnIsGeometryCenterPropertyChanged));

        public bool IsGeometryCenter
        {
            get
            {
                return (bool)GetValue(IsGeometryCenterProperty);
            }
            set
            {
                SetValue(IsGeometryCenterProperty, value);
            }
        }

        /// <summary>
        /// Same flow as the corner callbacks, using geometryCenter. CaculateCornerValues never
        /// changes this point, so it stays at half the width and half the height.
        /// </summary>
        public static void OnIsGeometryCenterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnchorPointPositionPropertyViewModel p = (AnchorPointPositionPropertyViewModel)d;

            if ((p.isFromInput == false) && p.IsGeometryCenter)
            {
                int valueX = (int)(p.geometryCenter.X * p.FindParent<PropertyManager>().VisualPartWidth);
                int valueY = (int)(p.geometryCenter.Y * p.FindParent<PropertyManager>().VisualPartHeight);

                p.isPartOfAction = true;
                p.History.Start("GeometryCenter", p.GetEffectPropertiesChangedAction(), true);

                p.NotifyStartPropertyChange();

                p.ValueX = valueX;
                p.ValueY = valueY;

                p.History.Commit();

                p.isPartOfAction = false;
            }
        }
        #endregion

        /// <summary>
        /// True only while UpdatePresetButtonStatusFromData runs. The preset callbacks check it so
        /// that flags derived from the current data do not start history actions or rewrite the
        /// position.
        /// </summary>
        private bool isFromInput           = false;

        /// <summary>
        /// Preset points are fractions of the visual part size, from 0 to 1 with (0,0) at the top
        /// left. These full-frame defaults are replaced by CaculateCornerValues in the constructor.
        /// </summary>
        private Point topLeftCorner        = new Point(0, 0);
        private Point topRightCorner       = new Point(1, 0);
        private Point bottomLeftCorner     = new Point(0, 1);
        private Point bottomRightCorner    = new Point(1, 1);
        private Point geometryCenter       = new Point(0.5, 0.5);

        /// <summary>
        /// The horizontal value of the property in pixels of the visual part
        /// </summary>
        public override double ValueX
		{
			// The model stores a fraction, so the pixel value is fraction times width; for
			// example, 0.5 of 1920 is 960.
			get
			{
				return ((FXPropertyPosition)model).ValueX * this.FindParent<PropertyManager>().VisualPartWidth;
			}
			set
			{
				// Comparing in pixels means writing an unchanged value creates no history entry.
				if (this.ValueX != value)
				{
					// Outside a drag or preset click, each write becomes its own undo step named
					// "ValueX".
					if (!this.isPartOfAction)
					{
						this.History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}

					// Converts pixels back to a fraction, so VisualPartWidth must be non-zero for
					// the model to receive a finite value.
					double valueX = value / this.FindParent<PropertyManager>().VisualPartWidth;
					((FXPropertyPosition)model).ValueX = valueX;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}


		/// <summary>
		/// The vertical value of the property in pixels of the visual part
		/// </summary>
		public override double ValueY
		{
			// Mirrors ValueX, scaling the model's fraction by VisualPartHeight instead.
			get
			{
				return ((FXPropertyPosition)model).ValueY * this.FindParent<PropertyManager>().VisualPartHeight;
			}
			set
			{
				// Pixel comparison, as in ValueX, so repeated identical writes add no history.
				if (this.ValueY != value)
				{
					if (!this.isPartOfAction)
					{
						this.History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}

					// Converts pixels back to a fraction of VisualPartHeight, which must be
					// non-zero.
					double valueY = value / this.FindParent<PropertyManager>().VisualPartHeight;
					((FXPropertyPosition)model).ValueY = valueY;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		/// <summary>
		/// The minimum horizontal value
		/// </summary>
		public override double MinX
		{
			// The bounds are also stored as fractions and scaled to pixels on each read. That is
			// why OnTimelineFormatChanged re-raises MinX, MaxX, MinY and MaxY when the visual part
			// size changes.
			get
			{
				return ((FXPropertyPosition)model).MinX * this.FindParent<PropertyManager>().VisualPartWidth;
			}
		}

		/// <summary>
		/// The maximum horizontal value
		/// </summary>
		public override double MaxX
		{
			get
			{
				return ((FXPropertyPosition)model).MaxX * this.FindParent<PropertyManager>().VisualPartWidth;
			}
		}

		/// <summary>
		/// The minimum vertical value
		/// </summary>
		public override double MinY
		{
			get
			{
				return ((FXPropertyPosition) model).MinY * this.FindParent<PropertyManager>().VisualPartHeight;
			}
		}

		/// <summary>
		/// The maximum vertical value
		/// </summary>
		public override double MaxY
		{
			get
			{
				return ((FXPropertyPosition)model).MaxY * this.FindParent<PropertyManager>().VisualPartHeight;
			}
		}


        /// <summary>
        /// A change to the visual part width or height alters only the pixel scaling, so only the
        /// scaled properties are re-announced. A change to the timeline resolution or aspect ratio
        /// moves the preset fractions themselves.
        /// </summary>
        public override void OnTimelineFormatChanged(string formatName)
        {
            switch (formatName)
            {
                case "VisualPartWidth":
                    OnPropertyChanged("MinX");
                    OnPropertyChanged("MaxX");
                    OnPropertyChanged("ValueX");
                    break;
                case "VisualPartHeight":
                    OnPropertyChanged("MinY");
                    OnPropertyChanged("MaxY");
                    OnPropertyChanged("ValueY");
                    break;
                case "TimelineResolutionWidth":
                case "TimelineResolutionHeight":
                case "TimelineAspectRatioValue":
                    // CaculateCornerValues must run before RestorePresetButtonStatus, which snaps
                    // the model to the newly computed fractions for whichever preset is checked.
                    CaculateCornerValues();
                    RestorePresetButtonStatus();
                    break;
            }
        }

		/// <summary>
		/// When the property UI is loaded.
		/// Loaded event bubbles up from the childred controls to the root container control.
		/// </summary>
		/// <param name="sender">The root container control</param>
		protected override void OnDataTypeUILoaded(object sender)
		{
			// Looks up the named controls in the loaded template. The as-casts yield null for
			// absent or differently typed controls, and those are skipped.
			FrameworkElement container = (FrameworkElement)sender;
			ValueEditor valueXEditor = container.FindName("ValueXEditor") as ValueEditor;
			ValueEditor valueYEditor = container.FindName("ValueYEditor") as ValueEditor;
            RadioButton topLeftButton = container.FindName("TopLeftButton") as RadioButton;
            RadioButton topRightButton = container.FindName("TopRightButton") as RadioButton;
            RadioButton bottomLeftButton = container.FindName("BottomLeftButton") as RadioButton;
            RadioButton bottomRightButton = container.FindName("BottomRightButton") as RadioButton;
            RadioButton geometryCenterButton = container.FindName("GeometryCenterButton") as RadioButton;

			if (valueXEditor != null)
			{
				valueXEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
				// The drag handlers wrap an entire drag in one history action, so the many ValueX
				// writes made while dragging undo as a single step.
				valueXEditor.ValueDragStarted += new RoutedEventHandler(OnValueXDragStarted);
				valueXEditor.ValueDragCompleted += new RoutedEventHandler(OnValueXDragCompleted);
			}
			if (valueYEditor != null)
			{
				valueYEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
				valueYEditor.ValueDragStarted += new RoutedEventHandler(OnValueYDragStarted);
				valueYEditor.ValueDragCompleted += new RoutedEventHandler(OnValueYDragCompleted);
			}

            if (topLeftButton != null)
            {
                // All five preset buttons share the same preview handler.
                topLeftButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (topRightButton != null)
            {
                topRightButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (bottomLeftButton != null)
            {
                bottomLeftButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (bottomRightButton != null)
            {
                bottomRightButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (geometryCenterButton != null)
            {
                geometryCenterButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }

            // Brings the preset flags in line with the position that is already stored, without
            // triggering any preset write.
            UpdatePresetButtonStatusFromData(this.ValueX, this.ValueY);
		}

 

		/// <summary>
		/// When the property UI is unloaded.
		/// Unloaded event bubbles up from the childred controls to the root container control.
		/// </summary>
		/// <param name="sender">The root container control</param>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			// Detaches exactly the handlers attached on load. A newly created delegate for the
			// same instance and method compares equal, so the removal matches, and the controls
			// stop calling into this instance after unload.
			FrameworkElement container = (FrameworkElement)sender;
			ValueEditor valueXEditor = container.FindName("ValueXEditor") as ValueEditor;
			ValueEditor valueYEditor = container.FindName("ValueYEditor") as ValueEditor;
            RadioButton topLeftButton = container.FindName("TopLeftButton") as RadioButton;
            RadioButton topRightButton = container.FindName("TopRightButton") as RadioButton;
            RadioButton bottomLeftButton = container.FindName("BottomLeftButton") as RadioButton;
            RadioButton bottomRightButton = container.FindName("BottomRightButton") as RadioButton;
            RadioButton geometryCenterButton = container.FindName("GeometryCenterButton") as RadioButton;

			if (valueXEditor != null)
			{
				valueXEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
				valueXEditor.ValueDragStarted -= new RoutedEventHandler(OnValueXDragStarted);
				valueXEditor.ValueDragCompleted -= new RoutedEventHandler(OnValueXDragCompleted);
			}
			if (valueYEditor != null)
			{
				valueYEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
				valueYEditor.ValueDragStarted -= new RoutedEventHandler(OnValueYDragStarted);
				valueYEditor.ValueDragCompleted -= new RoutedEventHandler(OnValueYDragCompleted);
			}

            if (topLeftButton != null)
            {
                topLeftButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (topRightButton != null)
            {
                topRightButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (bottomLeftButton != null)
            {
                bottomLeftButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (bottomRightButton != null)
            {
                bottomRightButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
            if (geometryCenterButton != null)
            {
                geometryCenterButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleStatusButton_PreviewMouseLeftButtonDown);
            }
		}

		/// <summary>
		/// Event handler called from UI property change
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">Eventargs</param>
		protected override void PropertyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The base handling runs first. After that, a change to either coordinate re-derives
			// the preset flags from the new pixel values.
			base.PropertyPropertyChanged(sender, e);
            if (e.PropertyName == "ValueX" || e.PropertyName == "ValueY")
            {
                UpdatePresetButtonStatusFromData(this.ValueX, this.ValueY);

                // Update the selected status of scale property
                ScalePropertyViewModel scale = (ScalePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Transform);
                if (scale != null)
                {
                    scale.UpdateSelectedItemStatusFromData();
                }
            }
		}

		/// <summary>
		/// Adds nothing to the base disposal. Event handlers are detached in OnDataTypeUIUnLoaded
		/// instead.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Opens one history action for the whole drag and sets isPartOfAction so the setter does
		/// not open nested ones. It must be paired with OnValueXDragCompleted; otherwise
		/// isPartOfAction stays true and later edits never commit on their own.
		/// </summary>
		private void OnValueXDragStarted(object sender, RoutedEventArgs e)
		{
			this.isPartOfAction = true;
			this.History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		/// <summary>
		/// Commits the drag's single action, then clears the flag so later writes are recorded
		/// individually again.
		/// </summary>
		private void OnValueXDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			this.isPartOfAction = false;
		}

		/// <summary>
		/// Y counterpart of OnValueXDragStarted, opening one "ValueY" history action for the drag.
		/// </summary>
		private void OnValueYDragStarted(object sender, RoutedEventArgs e)
		{
			this.isPartOfAction = true;
			this.History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		/// <summary>
		/// Closes the action opened by OnValueYDragStarted and restores per-write history.
		/// </summary>
		private void OnValueYDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			this.isPartOfAction = false;
		}

		/// <summary>
		/// Recomputes the preset fractions and snaps a checked preset to its new location, in the
		/// same order as a timeline aspect ratio change.
		/// </summary>
		public void UpdateAnchorPointForRidBlackEdge()
		{
			CaculateCornerValues();
			RestorePresetButtonStatus();
		}

		/// <summary>
		/// Takes fractions, not pixels, and writes them straight to the model. This bypasses the
		/// pixel conversion, the equality check and History, so the change is not recorded as an
		/// undo step here.
		/// </summary>
		internal void SetAnchorPointExternal(double x, double y)
		{
			((FXPropertyPosition)model).ValueX = x;
			((FXPropertyPosition)model).ValueY = y;
		}


        /// <summary>
        /// isFromInput brackets the update so the five flag assignments cannot start history
        /// actions or move the point. Without it, a flag that becomes true would rewrite ValueX and
        /// ValueY.
        /// </summary>
        private void UpdatePresetButtonStatusFromData(double valueX, double valueY)
        {
            isFromInput = true;
            UpdatePresetButtonStatus(valueX, valueY);
            isFromInput = false;
        }


        /// <summary>
        /// Both sides are truncated to whole pixels before comparing. For example, ValueX 959.7
        /// against the center 0.5 × 1919 = 959.5 gives 959 on both sides, so the center still
        /// counts as matching.
        /// </summary>
        private void UpdatePresetButtonStatus(double dValueX, double dValueY)
        {
            // covert the double value to int
            int valueX = (int)dValueX;
            int valueY = (int)dValueY;

            // Each flag is evaluated independently. No flag is set when the point matches no
            // preset, and more than one can be set when two presets truncate to the same pixels.
            this.IsTopLeftCorner     = (valueX == (int)(topLeftCorner.X * this.FindParent<PropertyManager>().VisualPartWidth)) && (valueY == (int)(topLeftCorner.Y * this.FindParent<PropertyManager>().VisualPartHeight));
            this.IsTopRightCorner    = (valueX == (int)(topRightCorner.X * this.FindParent<PropertyManager>().VisualPartWidth)) && (valueY == (int)(topRightCorner.Y * this.FindParent<PropertyManager>().VisualPartHeight));
            this.IsBottomLeftCorner  = (valueX == (int)(bottomLeftCorner.X * this.FindParent<PropertyManager>().VisualPartWidth)) && (valueY == (int)(bottomLeftCorner.Y * this.FindParent<PropertyManager>().VisualPartHeight));
            this.IsBottomRightCorner = (valueX == (int)(bottomRightCorner.X * this.FindParent<PropertyManager>().VisualPartWidth)) && (valueY == (int)(bottomRightCorner.Y * this.FindParent<PropertyManager>().VisualPartHeight));
            this.IsGeometryCenter    = (valueX == (int)(geometryCenter.X * this.FindParent<PropertyManager>().VisualPartWidth)) && (valueY == (int)(geometryCenter.Y * this.FindParent<PropertyManager>().VisualPartHeight));
        }

        /// <summary>
        /// For each checked preset, the model is reset to that preset's fraction, rounded down to a
        /// whole pixel and divided back. Despite their names, valueX and valueY hold the width and
        /// the height.
        /// </summary>
        private void RestorePresetButtonStatus()
        {
            double valueX = this.FindParent<PropertyManager>().VisualPartWidth;
            double valueY = this.FindParent<PropertyManager>().VisualPartHeight;

            // For example, a fraction of 0.125 at a height of 1079 gives 134.875, truncated to
            // 134, so the model receives 134/1079. These writes go straight to the model without
            // History, and if several flags are set, the last one checked wins.
            if (this.IsTopLeftCorner == true)
            {
                // the edit box does not accept the decimal value 
                ((FXPropertyPosition)model).ValueX = (int)(topLeftCorner.X * valueX) / valueX;
                ((FXPropertyPosition)model).ValueY = (int)(topLeftCorner.Y * valueY) / valueY;
            }
            if (this.IsTopRightCorner == true)
            {
                // the edit box does not accept the decimal value 
                ((FXPropertyPosition)model).ValueX = (int)(topRightCorner.X * valueX) / valueX;
                ((FXPropertyPosition)model).ValueY = (int)(topRightCorner.Y * valueY) / valueY;
            }
            if (this.IsBottomLeftCorner == true)
            {
                // the edit box does not accept the decimal value 
                ((FXPropertyPosition)model).ValueX = (int)(bottomLeftCorner.X * valueX) / valueX;
                ((FXPropertyPosition)model).ValueY = (int)(bottomLeftCorner.Y * valueY) / valueY;
            }
            if (this.IsBottomRightCorner == true)
            {
                // the edit box does not accept the decimal value 
                ((FXPropertyPosition)model).ValueX = (int)(bottomRightCorner.X * valueX) / valueX;
                ((FXPropertyPosition)model).ValueY = (int)(bottomRightCorner.Y * valueY) / valueY;
            }
            if (this.IsGeometryCenter == true)
            {
                // the edit box does not accept the decimal value 
                ((FXPropertyPosition)model).ValueX = (int)(geometryCenter.X * valueX) / valueX;
                ((FXPropertyPosition)model).ValueY = (int)(geometryCenter.Y * valueY) / valueY;
            }
        }

        /// <summary>
        /// Places the four corner presets on the edges of the region where the timeline's aspect
        /// ratio fits inside the visual part. The geometric center is left unchanged.
        /// </summary>
        private void CaculateCornerValues()
        {
            PropertyManager propertyManager = this.FindParent<PropertyManager>();
            double currentAspectRatioValue = propertyManager.VisualPartAspectRatioValue;
            double timelineAspectRatioValue = propertyManager.TimelineAspectRatioValue;

            // Calc the overscanned aspect ratio when not only for image
            if (VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio))
            {
                if (EditingViewSolution.Current.Setting.AspectRatio.Is4x3)
                {
                    // overscanned 4 x 3
                    timelineAspectRatioValue = 15.0 / 11;
                }
                else if (EditingViewSolution.Current.Setting.AspectRatio.Is16x9)
                {
                    // overscanned 16 x 9
                    timelineAspectRatioValue = 20.0 / 11;
                }
            }

            double visualPartWidth = propertyManager.VisualPartWidth;
            double visualPartHeight = propertyManager.VisualPartHeight;
            AspectRatio visualPartAspectRatio = propertyManager.VisualPartAspectRatio;
            // For DTMF parts, the overscan check below uses the timeline resolution and the
            // project aspect ratio instead of the part's own size. currentAspectRatioValue is
            // still the part's ratio unless that check replaces it.
            if (propertyManager.VisualPartType == MediaTypes.DTMF)
            {
                visualPartWidth = propertyManager.TimelineResolutionWidth;
                visualPartHeight = propertyManager.TimelineResolutionHeight;
                visualPartAspectRatio = EditingViewSolution.Current.Setting.AspectRatio.ToAspectRatio();
            }

            // Calc the overscanned value when only for image
            if (VMDHelper.HasOverScan(VMDResolution.FromInt((int)visualPartWidth, (int)visualPartHeight), VMDAspectRatio.FromAspectRatio(visualPartAspectRatio)))
            {
                if (visualPartAspectRatio == AspectRatio.Aspect_4x3)
                {
                    // overscanned 4 x 3
                    currentAspectRatioValue = 15.0 / 11;
                }
                else if (visualPartAspectRatio == AspectRatio.Aspect_16x9)
                {
                    // overscanned 16 x 9
                    currentAspectRatioValue = 20.0 / 11;
                }
            }

            // A part at least as wide as the timeline keeps full width and gets a centered
            // vertical band. For example, 16/9 against 4/3 gives a ratio of 0.75, so the corners
            // sit at y = 0.125 and 0.875. Equal ratios give the full frame.
            if (currentAspectRatioValue >= timelineAspectRatioValue)
            {
                topLeftCorner = new Point(0, 0.5 - 0.5 * timelineAspectRatioValue / currentAspectRatioValue);
                topRightCorner = new Point(1, topLeftCorner.Y);
                bottomLeftCorner = new Point(0, 0.5 + 0.5 * timelineAspectRatioValue / currentAspectRatioValue);
                bottomRightCorner = new Point(1, bottomLeftCorner.Y);
            }
            else
            {
                // A narrower part keeps full height and gets a centered horizontal band. For
                // example, 4/3 against 16/9 gives a ratio of 0.75, so the corners sit at x = 0.125
                // and 0.875.
                topLeftCorner = new Point(0.5 - 0.5 * currentAspectRatioValue / timelineAspectRatioValue, 0);
                topRightCorner = new Point(0.5 + 0.5 * currentAspectRatioValue / timelineAspectRatioValue, 0);
                bottomLeftCorner = new Point(topLeftCorner.X, 1);
                bottomRightCorner = new Point(topRightCorner.X, 1);
            }
        }
	}
}
