/*
 * Provides an abstract virtualizing panel that implements IScrollInfo with animated offsets. Line,
 * page and wheel commands go through MoveVerticalOffset or MoveHorizontalOffset to
 * SetVerticalOffset or SetHorizontalOffset. These clamp the request, set it as the To of a
 * DoubleAnimation, and begin one shared storyboard that animates AnimatedHorizontalOffset and
 * AnimatedVerticalOffset. Both properties affect measure, so every animation frame re-measures the
 * derived panel. The offsets reported to the ScrollViewer are the animation targets, so they
 * change at once while the animated properties catch up. OnInitialized builds the storyboard,
 * OnLoaded binds the owning AutomationItemsControl and scrolls to FocusedItemIndex, and each
 * completed animation tries to refocus that item's container.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Ellemex.Library.Extensions;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Implements a <see cref="VirtualizingPanelBase"/> with animated scrolling for assets controls.
	/// </summary>
	public abstract class VirtualizingAssetsControlPanel : VirtualizingPanelBase, IScrollInfo, IScrollAnimation
	{
		/// <summary>
		/// Defaults to -1, meaning no item; changes are routed through the static callback to the
		/// instance handler.
		/// </summary>
		public static readonly DependencyProperty FocusedItemIndexProperty =
			DependencyProperty.Register( "FocusedItemIndex", typeof( int ), typeof( VirtualizingAssetsControlPanel ),
				new FrameworkPropertyMetadata( -1, new PropertyChangedCallback( FocusedItemIndex_Changed ) ) );

		/// <summary>
		/// Attached flag that is true by default and not inherited, so it applies only to the
		/// element it is set on.
		/// </summary>
		public static readonly DependencyProperty RestrictContextMenuToItemsProperty =
			DependencyProperty.RegisterAttached( "RestrictContextMenuToItems", typeof( bool ), typeof( VirtualizingAssetsControlPanel ),
				new FrameworkPropertyMetadata( true ) );

		/// <summary>
		/// Inherits down the element tree, so setting it on an ancestor reaches every descendant
		/// that has no local value.
		/// </summary>
		public static readonly DependencyProperty IsContextMenuAllowedProperty =
			DependencyProperty.RegisterAttached( "IsContextMenuAllowed", typeof( bool ), typeof( VirtualizingAssetsControlPanel ),
				new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.Inherits ) );

		/// <summary>
		/// The storyboard animates this property and the vertical one; AffectsMeasure makes each
		/// animated value invalidate measure, so layout follows the animation frame by frame.
		/// </summary>
		public static readonly DependencyProperty AnimatedHorizontalOffsetProperty =
			DependencyProperty.Register( "AnimatedHorizontalOffset", typeof( double ), typeof( VirtualizingAssetsControlPanel ),
				new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

		public static readonly DependencyProperty AnimatedVerticalOffsetProperty =
			DependencyProperty.Register( "AnimatedVerticalOffset", typeof( double ), typeof( VirtualizingAssetsControlPanel ),
				new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

		/// <summary>
		/// Used only for moves of at most one panel width or owner height; longer jumps run with a
		/// zero duration.
		/// </summary>
		private static readonly Duration animationDuration = TimeSpan.FromMilliseconds( 300 );

		/// <summary>
		/// Holds both axis animations, so beginning it for one axis also restarts the other from
		/// its current value toward its unchanged To.
		/// </summary>
		private readonly Storyboard scrollStoryboard = new Storyboard();
		private readonly DoubleAnimation horizontalOffsetAnimation = new DoubleAnimation();
		private readonly DoubleAnimation verticalOffsetAnimation = new DoubleAnimation();

		/// <summary>
		/// Holds the owner's IsTextSearchEnabled from before the first load; it stays null until
		/// then.
		/// </summary>
		private bool? isTextSearchEnabled = null;
		/// <summary>
		/// Animation runs only when this flag and UseScrollAnimation are both true; the flag starts
		/// false.
		/// </summary>
		private bool isScrollAnimationEnabled = false;
		/// <summary>
		/// Records whether the ScrollViewer's vertical bar was Auto when first seen.
		/// SetScrollBarVisibility overwrites it with Visible or Hidden, so without this record the
		/// Auto setting could not be recognised afterwards.
		/// </summary>
		private bool? isVerticalScrollBarVisibilityAuto = null;

		private static KeyConverter keyConverter = new KeyConverter();

		/// <summary>
		/// Sets a value indicating whether the context menu of the containers will be restricted to the containers.
		/// </summary>
		/// <seealso cref="VirtualizingAssetsControlPanel.GetRestrictContextMenuToItems"/>
		public static void SetRestrictContextMenuToItems( DependencyObject obj, bool value )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			obj.SetValue( VirtualizingAssetsControlPanel.RestrictContextMenuToItemsProperty, value );
		}

		/// <summary>
		/// Gets a value indicating whether the context menu of the containers will be restricted to the containers.
		/// </summary>
		/// <seealso cref="VirtualizingAssetsControlPanel.SetRestrictContextMenuToItems" />
		public static bool GetRestrictContextMenuToItems( DependencyObject obj )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			return ( bool ) obj.GetValue( VirtualizingAssetsControlPanel.RestrictContextMenuToItemsProperty );
		}

		/// <summary>
		/// Sets a value indicating whether a synthesized context menu is generated from an assets control.
		/// </summary>
		/// <seealso cref="VirtualizingAssetsControlPanel.GetIsContextMenuAllowed"/>
		public static void SetIsContextMenuAllowed( DependencyObject obj, bool value )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			obj.SetValue( VirtualizingAssetsControlPanel.IsContextMenuAllowedProperty, value );
		}

		/// <summary>
		/// Gets a value indicating whether a synthesized context menu is generated from an assets control.
		/// </summary>
		/// <seealso cref="VirtualizingAssetsControlPanel.SetIsContextMenuAllowed"/>
		public static bool GetIsContextMenuAllowed( DependencyObject obj )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			return ( bool ) obj.GetValue( VirtualizingAssetsControlPanel.IsContextMenuAllowedProperty );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualizingAssetsControlPanel"/> class.
		/// </summary>
		protected VirtualizingAssetsControlPanel()
		{
			// The default is true, but IsScrollAnimationEnabled still starts false, so scrolling
			// jumps until that flag is also set.
			this.UseScrollAnimation = true;

			// Both handlers only forward to the virtual OnLoaded and OnUnloaded, so derived panels
			// can extend load and unload work.
			this.Loaded +=
				new RoutedEventHandler( this.self_Loaded );
			this.Unloaded +=
				new RoutedEventHandler( this.self_Unloaded );
		}

		private void self_Loaded( object sender, RoutedEventArgs e )
		{
			this.OnLoaded();
		}

		private void self_Unloaded( object sender, RoutedEventArgs e )
		{
			this.OnUnloaded();
		}

		protected override void OnInitialized( EventArgs e )
		{
			base.OnInitialized( e );

			// The explicit cast throws if the items owner is not an AutomationItemsControl;
			// OnLoaded resolves the owner again.
			this.ItemsOwner = ( AutomationItemsControl ) ItemsControl.GetItemsOwner( this );

			this.horizontalOffsetAnimation.Duration = VirtualizingAssetsControlPanel.animationDuration;
			// HoldEnd keeps the animated property at To after the run ends; otherwise it would
			// fall back to its base value of 0 and the content would jump back.
			this.horizontalOffsetAnimation.FillBehavior = FillBehavior.HoldEnd;
			// Only the property path is set here; the target element comes from Begin(this, ...).
			Storyboard.SetTargetProperty( this.horizontalOffsetAnimation, new PropertyPath( VirtualizingAssetsControlPanel.AnimatedHorizontalOffsetProperty ) );

			this.verticalOffsetAnimation.Duration = VirtualizingAssetsControlPanel.animationDuration;
			this.verticalOffsetAnimation.FillBehavior = FillBehavior.HoldEnd;
			Storyboard.SetTargetProperty( this.verticalOffsetAnimation, new PropertyPath( VirtualizingAssetsControlPanel.AnimatedVerticalOffsetProperty ) );

			this.scrollStoryboard.Children.Add( this.horizontalOffsetAnimation );
			this.scrollStoryboard.Children.Add( this.verticalOffsetAnimation );
			// Completed fires at the end of each run; the handler clears IsScrollStoryboardRunning
			// and tries to restore focus.
			this.scrollStoryboard.Completed += scrollStoryboard_Completed;
		}

		protected virtual void OnLoaded()
		{
			this.ItemsOwner = ( AutomationItemsControl ) ItemsControl.GetItemsOwner( this );

			// Only the first load records the value, so a later load after text search was
			// switched off here does not record false.
			if( !this.isTextSearchEnabled.HasValue )
				this.isTextSearchEnabled = this.ItemsOwner.IsTextSearchEnabled;
			this.ItemsOwner.IsTextSearchEnabled = false;

			// Each load scrolls the focused item back into view, for example after the panel is
			// re-created or re-attached.
			if( this.FocusedItemIndex >= 0 )
			{
				this.BringIndexToTopView( this.FocusedItemIndex );
			}

			// Recorded once, and only if a ScrollOwner is already attached at load time.
			if( this.ScrollOwner != null && !this.isVerticalScrollBarVisibilityAuto.HasValue )
				this.isVerticalScrollBarVisibilityAuto = this.ScrollOwner.VerticalScrollBarVisibility == ScrollBarVisibility.Auto;
		}

		protected virtual void OnUnloaded()
		{
			// Unloading discards every generated container and then every visual child, so the
			// next load realizes containers again from nothing.
			var generator = this.ItemContainerGenerator;
			if( generator != null )
				generator.RemoveAll();
			else
				Trace.TraceWarning( "null ItemContainerGenerator when unloading VirtualizingListBoxPanel" );

			// The current child count as the count clears all internal children whatever their number.
			this.RemoveInternalChildRange( 0, this.InternalChildren.Count );
		}

		private void BringIndexToTopView( int index )
		{
			// Check*Offset clamps Double.MaxValue to extent minus viewport, so both axes start at
			// their end before BringIndexIntoView scrolls back toward the item. A jump that long
			// exceeds the animation threshold and is made at once.
			this.SetVerticalOffset( Double.MaxValue );
			this.SetHorizontalOffset( Double.MaxValue );

			this.BringIndexIntoView( index );
		}

		/// <summary>
		/// Gets item for the given item container.
		/// </summary>
		protected object GetItemFromContainer( ListBoxItem itemContainer )
		{
			// The cast to the concrete generator is needed because the interface has no
			// ItemFromContainer; any other generator type throws.
			return ((System.Windows.Controls.ItemContainerGenerator)this.ItemContainerGenerator).ItemFromContainer( itemContainer );
		}

		/// <summary>
		/// Gets item container for the given data item.
		/// </summary>
		protected ListBoxItem GetContainerFromItem( object item )
		{
			// Returns null when the item has no realized container or its container is not a
			// ListBoxItem.
			return ((System.Windows.Controls.ItemContainerGenerator)this.ItemContainerGenerator).ContainerFromItem( item ) as ListBoxItem;
		}

		/// <summary>
		/// Gets item container for the item with the given index.
		/// </summary>
		protected ListBoxItem GetContainerFromIndex( int itemIndex )
		{
			// Out-of-range indexes, including -1 for no focused item, return null instead of
			// throwing.
			if( ( itemIndex >= this.ItemsOwner.Items.Count ) || ( itemIndex < 0 ) )
				return null;

			return this.GetContainerFromItem( this.ItemsOwner.Items[ itemIndex ] );
		}

		/// <summary>
		/// Gets item index for the given item container.
		/// </summary>
		protected int GetIndexFromContainer( ListBoxItem itemContainer )
		{
			if( itemContainer == null )
				throw new ArgumentNullException( "itemContainer" );

			// The lookup relies on the container's DataContext being the data item; if it is not
			// in Items, the result is -1.
			return this.ItemsOwner.Items.IndexOf( itemContainer.DataContext );
		}

		private static void FocusedItemIndex_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			( ( VirtualizingAssetsControlPanel ) sender ).FocusedItemIndex_Changed( ( int ) e.NewValue );
		}

		private void FocusedItemIndex_Changed( int newValue )
		{
		}

		/// <summary>
		/// Does nothing when FocusedItemIndex is out of range or its container is unrealized or not
		/// loaded yet.
		/// </summary>
		private void TryMoveFocusToItemContainer()
		{
			var itemContainer = this.GetContainerFromIndex( this.FocusedItemIndex );
			if( itemContainer != null && itemContainer.IsLoaded )
				itemContainer.Focus();
		}

		/// <summary>
		/// Walks the groups and subtracts each group's count until the remainder fits. Example:
		/// groups of 5 and 8, itemIndex 7: 7 ≥ 5, so the remainder becomes 2 in group 1, and
		/// FirstItemIndexInGroup is 5. The items view must be grouped, and an index past the last
		/// group throws ArgumentException.
		/// </summary>
		protected ItemGroupInfo GetItemGroupInfo( int itemIndex, int itemsPerRow )
		{
			int groupIndex = 0;
			int itemIndexInGroup = itemIndex;
			foreach( CollectionViewGroup group in this.ItemsOwner.Items.Groups )
			{
				if( itemIndexInGroup < group.ItemCount )
				{
					return new ItemGroupInfo()
					{
						ItemIndex = itemIndex,
						GroupIndex = groupIndex,
						ItemIndexInGroup = itemIndexInGroup,
						FirstItemIndexInGroup = ( itemIndex - itemIndexInGroup ),
						ItemsInGroup = group.ItemCount,
						ItemsPerRow = itemsPerRow,
					};
				}

				++groupIndex;
				itemIndexInGroup -= group.ItemCount;
			}

			throw new ArgumentException( "Index is out of range", "itemIndex" );
		}

		protected void SetScrollBarVisibility( double availableHeight )
		{
			// The visibility change is queued on the dispatcher, so it runs after the current
			// call, typically a measure pass, has returned and uses ExtentHeight as it stands
			// then.
			this.Dispatcher.BeginInvoke(
				new Action( () =>
				{
					// Acts only when the original setting was Auto, so an explicit Visible, Hidden
					// or Disabled setting is left alone.
					if( this.ScrollOwner != null
						&& this.isVerticalScrollBarVisibilityAuto.HasValue
						&& this.isVerticalScrollBarVisibilityAuto.Value )
					{
						// We only need to show the scroll bar if the content height is greater than the
						// viewport height AND the horizontal scroll bar will not be displayed as this
						// affects the available height.
						if( !this.CanHorizontallyScroll && this.ExtentHeight > availableHeight )
						{
							this.ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
						}
						else
						{
							this.ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
						}
					}
				} ) );
		}

		#region IScrollInfo members

		/// <summary>
		/// When false, CheckHorizontalOffset forces every requested horizontal offset to 0.
		/// </summary>
		public bool CanHorizontallyScroll
		{
			get;
			set;
		}

		public bool CanVerticallyScroll
		{
			get;
			set;
		}

		/// <summary>
		/// The extent and viewport sizes below have protected setters and are not assigned in this
		/// class, so derived panels must keep them current for the clamping to work.
		/// </summary>
		public double ExtentHeight
		{
			get;
			protected set;
		}

		public double ExtentWidth
		{
			get;
			protected set;
		}

		public double HorizontalOffset
		{
			get
			{
				// Reports the animation target rather than the animated value, so the ScrollViewer
				// sees the final offset immediately; it is 0 until the first scroll sets To.
				return this.horizontalOffsetAnimation.To.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Line steps move by one item size, wheel steps by item size times MouseWheelLineFactor,
		/// and page steps by one viewport.
		/// </summary>
		public void LineDown()
		{
			this.MoveVerticalOffset( this.ItemSize.Height );
		}

		public void LineLeft()
		{
			this.MoveHorizontalOffset( -ItemSize.Width );
		}

		public void LineRight()
		{
			this.MoveHorizontalOffset( this.ItemSize.Width );
		}

		public void LineUp()
		{
			this.MoveVerticalOffset( -ItemSize.Height );
		}

		public Rect MakeVisible( Visual visual, Rect rectangle )
		{
			return Rect.Empty;
		}

		public void MouseWheelDown()
		{
			// Example: an ItemSize height of 70 with a factor of 3 moves the target down 210 per
			// wheel notch.
			this.MoveVerticalOffset( ItemSize.Height * this.MouseWheelLineFactor );
		}

		public void MouseWheelLeft()
		{
			this.MoveHorizontalOffset( -ItemSize.Width * this.MouseWheelLineFactor );
		}

		public void MouseWheelRight()
		{
			this.MoveHorizontalOffset( ItemSize.Width * this.MouseWheelLineFactor );
		}

		public void MouseWheelUp()
		{
			this.MoveVerticalOffset( -ItemSize.Height * this.MouseWheelLineFactor );
		}

		public void PageDown()
		{
			this.MoveVerticalOffset( ViewportHeight );
		}

		public void PageLeft()
		{
			this.MoveHorizontalOffset( -ViewportWidth );
		}

		public void PageRight()
		{
			this.MoveHorizontalOffset( ViewportWidth );
		}

		public void PageUp()
		{
			this.MoveVerticalOffset( -ViewportHeight );
		}

		public ScrollViewer ScrollOwner
		{
			get;
			set;
		}

		public void SetHorizontalOffset( double offset )
		{
			// Clamping first means a request beyond the end that clamps to the current target is
			// treated as no change and does not restart the storyboard.
			offset = this.CheckHorizontalOffset( offset );
			if( this.HorizontalOffset != offset )
			{
				// Example: with ActualWidth 500, moving from 0 to 400 animates over 300 ms, while
				// moving to 1200 jumps with a zero duration.
				if( ( Math.Abs( this.HorizontalOffset - offset ) <= this.ActualWidth ) && this.isScrollAnimationEnabled && this.UseScrollAnimation )
				{
					this.horizontalOffsetAnimation.Duration = VirtualizingAssetsControlPanel.animationDuration;
				}
				else
				{
					this.horizontalOffsetAnimation.Duration = TimeSpan.Zero;
				}

				this.horizontalOffsetAnimation.To = offset;
				// SnapshotAndReplace starts the new run from the current animated value, so a
				// scroll during a running animation continues smoothly; the final true makes the
				// storyboard controllable.
				this.scrollStoryboard.Begin( this, HandoffBehavior.SnapshotAndReplace, true );
			
				// Stays true until scrollStoryboard_Completed clears it.
				this.IsScrollStoryboardRunning = true;

				// Makes the ScrollViewer re-read the offsets, so its scroll bar jumps to the
				// target at once.
				if( this.ScrollOwner != null )
					this.ScrollOwner.InvalidateScrollInfo();
			}
		}

		public void SetVerticalOffset( double offset )
		{
			offset = this.CheckVerticalOffset( offset );
			if( this.VerticalOffset != offset )
			{
				// The vertical threshold uses the owner's ActualHeight, not this panel's own
				// height.
				if( ( Math.Abs( this.VerticalOffset - offset) <= this.ItemsOwner.ActualHeight ) &&  this.isScrollAnimationEnabled && this.UseScrollAnimation )
				{
					this.verticalOffsetAnimation.Duration = VirtualizingAssetsControlPanel.animationDuration;
				}
				else
				{
					this.verticalOffsetAnimation.Duration = TimeSpan.Zero;
				}

				this.verticalOffsetAnimation.To = offset;
				this.scrollStoryboard.Begin( this, HandoffBehavior.SnapshotAndReplace, true );

				this.IsScrollStoryboardRunning = true;

				if( this.ScrollOwner != null )
					this.ScrollOwner.InvalidateScrollInfo();
			}
		}

		public double VerticalOffset
		{
			get
			{
				return this.verticalOffsetAnimation.To.GetValueOrDefault();
			}
		}

		public double ViewportHeight
		{
			get;
			protected set;
		}

		public double ViewportWidth
		{
			get;
			protected set;
		}

		protected void InvalidateScrollInfo()
		{
			if( this.ScrollOwner != null )
				this.ScrollOwner.InvalidateScrollInfo();
		}

		private void MoveVerticalOffset( double delta )
		{
			// Adds the delta to the target, not to the animated value, so repeated key presses
			// during an animation add up. Example: two LineDown calls with height 70 from target 0
			// give 140.
			this.SetVerticalOffset( this.VerticalOffset + delta );
		}

		private void MoveHorizontalOffset( double delta )
		{
			this.SetHorizontalOffset( this.HorizontalOffset + delta );
		}

		private double CheckHorizontalOffset( double offset )
		{
			if( !this.CanHorizontallyScroll )
				return 0.0;

			// Example: viewport 400 and extent 1000 turn 700 into 600 and -5 into 0; any viewport
			// at least as wide as the extent gives 0.
			if( ( offset < 0 ) || ( this.ViewportWidth >= this.ExtentWidth ) )
			{
				offset = 0;
			}
			else if( offset + this.ViewportWidth >= this.ExtentWidth )
			{
				offset = this.ExtentWidth - this.ViewportWidth;
			}

			return offset;
		}

		private double CheckVerticalOffset( double offset )
		{
			if( !this.CanVerticallyScroll )
				return 0.0;

			// Uses the same rules as CheckHorizontalOffset. Example: viewport 300 and extent 900
			// turn 750 into 600.
			if( ( offset < 0 ) || ( this.ViewportHeight >= this.ExtentHeight ) )
			{
				offset = 0;
			}
			else if( offset + this.ViewportHeight >= this.ExtentHeight )
			{
				offset = this.ExtentHeight - this.ViewportHeight;
			}

			return offset;
		}

		#endregion

		#region IScrollAnimation members

		/// <summary>
		/// The value that layout should follow; during an animation it lags behind
		/// HorizontalOffset, which already holds the target.
		/// </summary>
		protected double AnimatedHorizontalOffset
		{
			get { return ( double ) GetValue( VirtualizingAssetsControlPanel.AnimatedHorizontalOffsetProperty ); }
		}

		protected double AnimatedVerticalOffset
		{
			get { return ( double ) GetValue( VirtualizingAssetsControlPanel.AnimatedVerticalOffsetProperty ); }
		}

		public bool IsScrollAnimationEnabled
		{
			get { return this.isScrollAnimationEnabled; }
			set { this.isScrollAnimationEnabled = value; }
		}

		public bool UseScrollAnimation
		{
			get;
			set;
		}

		/// <summary>
		/// True from each Begin until the Completed event, letting derived panels tell animated
		/// frames apart from settled layout.
		/// </summary>
		protected bool IsScrollStoryboardRunning
		{
			get;
			private set;
		}

		private void scrollStoryboard_Completed( object sender, EventArgs e )
		{
			this.IsScrollStoryboardRunning = false;
			this.OnStoryboardCompleted();
		}

		protected virtual void OnStoryboardCompleted()
		{
			this.InvalidateScrollInfo();

			// Queued so it runs after layout has realized containers at the new offset. The focus
			// moves only if keyboard focus is already inside the owner, so focus elsewhere is not
			// taken.
			this.Dispatcher.BeginInvoke(
				new Action( () =>
				{
					if( this.ItemsOwner.IsKeyboardFocusWithin )
					{
						this.TryMoveFocusToItemContainer();
					}
				} ) );
		}

		#endregion

		/// <summary>
		/// The size of one line step; derived panels also use it for layout.
		/// </summary>
		protected abstract Size ItemSize
		{
			get;
		}

		protected abstract double MouseWheelLineFactor
		{
			get;
		}

		/// <summary>
		/// Stays null until OnInitialized runs, so methods that read it must not run before then.
		/// </summary>
		protected AutomationItemsControl ItemsOwner
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the index of the item that should be scrolled into view.
		/// </summary>
		/// <remarks>An index less than 0 indicates that no item should be focused and thorefore no scrolling should occur.</remarks>
		public int FocusedItemIndex
		{
			get
			{
				return ( int ) this.GetValue( FocusedItemIndexProperty );
			}
			set
			{
				this.SetValue( FocusedItemIndexProperty, value );
			}
		}

		/// <summary>
		/// Places one item in a grid of rows within its group; ItemsPerRow must not be zero, or the
		/// derived members divide by zero.
		/// </summary>
		protected struct ItemGroupInfo
		{
			public int ItemIndex { get; set; }
			public int GroupIndex { get; set; }
			public int ItemIndexInGroup { get; set; }
			public int FirstItemIndexInGroup { get; set; }
			public int ItemsInGroup { get; set; }
			public int ItemsPerRow { get; set; }

			public int ItemColumn
			{
				get { return this.ItemIndexInGroup % this.ItemsPerRow; }
			}

			public int ItemRow
			{
				get { return this.ItemIndexInGroup / this.ItemsPerRow; }
			}

			public int RowCount
			{
				// Rounds up so a partial last row counts. Example: 8 items, 3 per row: (8 + 2) / 3
				// = 3 rows, and item 7 sits in row 2, column 1.
				get { return ( this.ItemsInGroup + this.ItemsPerRow - 1 ) / this.ItemsPerRow; }
			}
		}
	}
}
