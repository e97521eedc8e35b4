/*
 * Lays out the items of one CollectionViewGroup, taken from its DataContext, in a grid of
 * fixed-size cells and realizes containers only for the rows inside a viewport. VerticalOffset,
 * ViewportHeight and HeaderPanelHeight are set from outside, and each change invalidates measure.
 * The panel registers itself on its GroupItem ancestor through the GroupingItemsPanel attached
 * property, so code holding the GroupItem can reach it. MeasureOverride computes the full grid
 * extent, generates containers for the visible rows and removes the rest, skipping that work when
 * its inputs match the previous pass. ArrangeOverride then positions each realized child by its
 * item index.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Ellemex.Library.Extensions;

namespace SelleVan.EditingUI
{
	public class VirtualizingGroupingItemsPanel : VirtualizingPanel
	{
		/// <summary>
		/// Inherited, so one value set on an ancestor sizes the cells in every group panel below
		/// it; the default cell is 70 by 70.
		/// </summary>
		public static readonly DependencyProperty ItemSizeProperty =
			DependencyProperty.RegisterAttached( "ItemSize", typeof( Size ), typeof( VirtualizingGroupingItemsPanel ),
				new FrameworkPropertyMetadata( new Size( 70.0, 70.0 ),
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
					FrameworkPropertyMetadataOptions.Inherits ) );

		/// <summary>
		/// Set on the nearest GroupItem ancestor in OnInitialized.
		/// </summary>
		public static readonly DependencyProperty GroupingItemsPanelProperty =
			DependencyProperty.RegisterAttached( "GroupingItemsPanel", typeof( VirtualizingGroupingItemsPanel ), typeof( VirtualizingGroupingItemsPanel ) );

		public static readonly DependencyProperty ItemMarginProperty =
			DependencyProperty.RegisterAttached( "ItemMargin", typeof( Rect ), typeof( VirtualizingGroupingItemsPanel ),
				new FrameworkPropertyMetadata( new Rect( 3.5, 3.5, 3.5, 3.5 ),
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
					FrameworkPropertyMetadataOptions.Inherits ) );

		/// <summary>
		/// Captured once in OnInitialized; while it is null, MeasureOverride reports zero height
		/// and realizes nothing.
		/// </summary>
		private CollectionViewGroup group;
		/// <summary>
		/// The group grid's top relative to the viewport top, before the header height is added; it
		/// is negative once the grid has scrolled above the viewport.
		/// </summary>
		private double verticalOffset;
		private double viewportHeight;
		/// <summary>
		/// Null skips container generation entirely, so only the extent is reported until a header
		/// height is supplied.
		/// </summary>
		private double? headerPanelHeight;

		/// <summary>
		/// Inputs of the last measure that generated containers; OnItemsChanged resets it so the
		/// next pass cannot match and regenerates.
		/// </summary>
		private MeasureConstraints lastMeasureConstraints;

		public static void SetItemSize( DependencyObject obj, Size value )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			obj.SetValue( VirtualizingGroupingItemsPanel.ItemSizeProperty, value );
		}

		public static Size GetItemSize( DependencyObject obj )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			return ( Size ) obj.GetValue( VirtualizingGroupingItemsPanel.ItemSizeProperty );
		}

		public static VirtualizingGroupingItemsPanel GetGroupingItemsPanel( DependencyObject obj )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			return ( VirtualizingGroupingItemsPanel ) obj.GetValue( VirtualizingGroupingItemsPanel.GroupingItemsPanelProperty );
		}

		public static void SetGroupingItemsPanel( DependencyObject obj, VirtualizingGroupingItemsPanel value )
		{
			// The value is checked before the target, so a null value throws even when obj is also
			// null.
			if( value == null )
				throw new ArgumentNullException( "value" );
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			obj.SetValue( VirtualizingGroupingItemsPanel.GroupingItemsPanelProperty, value );
		}

		public static void SetItemMargin( DependencyObject obj, Rect value )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			obj.SetValue( VirtualizingGroupingItemsPanel.ItemMarginProperty, value );
		}

		public static Rect GetItemMargin( DependencyObject obj )
		{
			if( obj == null )
				throw new ArgumentNullException( "obj" );

			return ( Rect ) obj.GetValue( VirtualizingGroupingItemsPanel.ItemMarginProperty );
		}

		private void InsertNewContainer( int childIndex, UIElement child )
		{
			// Appends when the index is past the end, otherwise inserts; PrepareItemContainer then
			// runs only after the child has joined the panel.
			if( childIndex >= this.InternalChildren.Count )
			{
				this.AddInternalChild( child );
			}
			else
			{
				this.InsertInternalChild( childIndex, child );
			}

			this.ItemContainerGenerator.PrepareItemContainer( child );
		}

		protected override void OnInitialized( EventArgs e )
		{
			base.OnInitialized( e );

			this.group = this.DataContext as CollectionViewGroup;
			// When no GroupItem ancestor is found, the panel is not registered anywhere.
			var groupItem = this.TryFindAncestor<GroupItem>();
			if( groupItem != null )
				VirtualizingGroupingItemsPanel.SetGroupingItemsPanel( groupItem, this );

			this.Loaded +=
				new RoutedEventHandler( this.self_Loaded );
			this.Unloaded +=
				new RoutedEventHandler( this.self_Unloaded );
		}

		private void self_Loaded( object sender, RoutedEventArgs e )
		{
		}

		private void self_Unloaded( object sender, RoutedEventArgs e )
		{
		}

		public double VerticalOffset
		{
			get { return this.verticalOffset; }
			set
			{
				// Measure is invalidated only on a real change, so repeated writes of the same
				// value cause no extra layout pass.
				if( value != this.verticalOffset )
				{
					this.verticalOffset = value;
					this.InvalidateMeasure();
				}
			}
		}

		public double ViewportHeight
		{
			get { return this.viewportHeight; }
			set
			{
				if( value != this.viewportHeight )
				{
					this.viewportHeight = value;
					this.InvalidateMeasure();
				}
			}
		}

		public double? HeaderPanelHeight
		{
			get { return this.headerPanelHeight; }
			set
			{
				if( value != this.headerPanelHeight )
				{
					this.headerPanelHeight = value;
					this.InvalidateMeasure();
				}
			}
		}

		protected override Size MeasureOverride( Size availableSize )
		{
			if( this.group == null )
				return new Size( availableSize.Width, 0.0 );

			int itemCount = this.group.ItemCount;
			// The extent covers every item in the group, not just realized ones, so the parent
			// sees the group's full height.
			var extent = CalculateExtent( availableSize.Width, itemCount );

			if( this.HeaderPanelHeight.HasValue && itemCount > 0 )
			{
				int itemsPerRow = CalculateItemsPerRow( extent.Width );
				double rowHeight = ItemSize.Height;

				// The grid top relative to the viewport top; the grid is visible when its bottom
				// is below 0 and its top is above ViewportHeight.
				double totalItemHeight = this.VerticalOffset + this.HeaderPanelHeight.Value;

				if( totalItemHeight + extent.Height > 0.0 && totalItemHeight < this.ViewportHeight )
				{
					// Example: rowHeight 70, top -150, viewport 500, 4 per row: firstRow =
					// floor(150/70) = 2, rowCount = ceil(650/70) = 10, so items 8 to 39 are
					// realized. lastVisibleItemIndex can pass the item count, and generation then
					// stops when GenerateNext returns null.
					int firstRow = Math.Max( 0, ( int ) Math.Floor( -totalItemHeight / rowHeight ) );
					int rowCount = ( int ) Math.Ceiling( ( this.ViewportHeight - totalItemHeight ) / rowHeight );
					int firstVisibleItemIndex = firstRow * itemsPerRow;
					int lastVisibleItemIndex = rowCount * itemsPerRow - 1;

					var measureConstraints = new MeasureConstraints()
					{
						AvailableSize = availableSize,
						FirstVisibleItemIndex = firstVisibleItemIndex,
						LastVisibleItemIndex = lastVisibleItemIndex,
						ItemCount = itemCount,
						ItemSize = ItemSize,
					};

					// Identical inputs mean the same rows are realized and measured already, so
					// generation and cleanup are skipped.
					if( measureConstraints.Equals( this.lastMeasureConstraints ) )
						return extent;

					this.lastMeasureConstraints = measureConstraints;

					if( firstVisibleItemIndex < itemCount )
					{
						var childItems = this.InternalChildren;
						var generator = this.ItemContainerGenerator;

						var startPos = generator.GeneratorPositionFromIndex( firstVisibleItemIndex );
						// An Offset of 0 means the item already has a container at child Index;
						// otherwise the new container goes after that child. Example: items 0 to 3
						// realized and first visible item 6 give position (3, 3) and child index
						// 4.
						int childIndex = ( startPos.Offset == 0 ) ? startPos.Index : startPos.Index + 1;

						// Allowing a start at a realized item makes existing containers come back
						// with newlyRealized false, so they are re-measured rather than
						// regenerated.
						using( generator.StartAt( startPos, System.Windows.Controls.Primitives.GeneratorDirection.Forward, true ) )
						{
							for( int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childIndex )
							{
								bool newlyRealized;

								var child = generator.GenerateNext( out newlyRealized ) as FrameworkElement;
								if( child == null )
									break;

								// Only new containers are inserted, and only they notify an
								// IVirtualizingAware data item.
								if( newlyRealized )
								{
									// Figure out if we need to insert the child at the end or somewhere in the middle
									this.InsertNewContainer( childIndex, child );
									var virtAwareItem = child.DataContext as IVirtualizingAware;
									if( virtAwareItem != null )
										virtAwareItem.IsRendering( child );
								}

								// Each child is measured at the cell size, not at the panel's
								// available size.
								child.Measure( this.ItemSize );
							}
						}

						// Runs after generation, so containers outside the new visible range are
						// removed only once the visible ones exist.
						this.CleanUpItems( measureConstraints.FirstVisibleItemIndex, measureConstraints.LastVisibleItemIndex );
					}
				}
			}

			return extent;
		}

		protected override Size ArrangeOverride( Size finalSize )
		{
			var generator = this.ItemContainerGenerator;
			int itemsPerRow = this.CalculateItemsPerRow( finalSize.Width );
			Size itemSize = this.ItemSize;
			// An infinite or NaN item width stretches each cell to the full width. For an infinite
			// width, CalculateItemsPerRow gets 0 and raises it to 1.
			if( itemSize.Width.IsInfinityOrNaN() )
				itemSize.Width = finalSize.Width;

			for( int childIndex = 0; childIndex < this.InternalChildren.Count; ++childIndex )
			{
				var child = this.InternalChildren[ childIndex ];

				// A position with offset 0 names the container at that child, giving its item
				// index. Example: 4 per row and item 9 give row 2, column 1, placed at (70, 140)
				// with 70 by 70 cells.
				int itemIndex = generator.IndexFromGeneratorPosition( new GeneratorPosition( childIndex, 0 ) );
				int rowIndex = itemIndex / itemsPerRow;
				int columnIndex = itemIndex % itemsPerRow;

				child.Arrange( new Rect( columnIndex * itemSize.Width, rowIndex * itemSize.Height, itemSize.Width, itemSize.Height ) );
			}

			return finalSize;
		}

		private void CleanUpItems( int firstVisibleItemIndex, int lastVisibleItemIndex )
		{
			var children = this.InternalChildren;
			var generator = this.ItemContainerGenerator;

			// Runs from the end, so removing a child does not shift the indexes still to be
			// visited.
			for( int childIndex = children.Count - 1; childIndex >= 0; --childIndex )
			{
				GeneratorPosition childGeneratorPos = new GeneratorPosition( childIndex, 0 );
				int itemIndex = generator.IndexFromGeneratorPosition( childGeneratorPos );
				if( itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex )
				{
					// Don't remove focused item as it would destroy the keyboard focus
					if( !children[ childIndex ].IsFocused )
					{
						// Item not realized so don't remove
						if( itemIndex >= 0 )
							generator.Remove( childGeneratorPos, 1 );

						// The child leaves the visual children even when the generator had no item
						// index for it.
						this.RemoveInternalChildRange( childIndex, 1 );
					}
				}
			}
		}

		protected override void OnItemsChanged( object sender, ItemsChangedEventArgs args )
		{
			if( args == null )
				throw new ArgumentNullException( "args" );

			// Remove, Replace and Move drop the affected children and reset the cached
			// constraints; other actions leave the children untouched here.
			switch( args.Action )
			{
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
					this.RemoveInternalChildRange( args.Position.Index, args.ItemUICount );
					this.lastMeasureConstraints = new MeasureConstraints();
					break;
			}
		}

		private Size CalculateExtent( double availableWidth, int itemCount )
		{
			return CalculateExtent( availableWidth, this.ItemSize, itemCount );
		}

		public static Size CalculateExtent( double availableWidth, Size itemSize, int itemCount )
		{
			// Example: width 300, 70 by 70 cells, 10 items: floor(300/70) = 4 per row, extent
			// width 280 and height 70 × ceil(2.5) = 210.
			int itemsPerRow = VirtualizingGroupingItemsPanel.CalculateItemsPerRow( availableWidth, itemSize );
			double extentWidth = itemSize.Width.IsInfinityOrNaN() ? availableWidth : itemSize.Width * itemsPerRow;
			double extentHeight = itemSize.Height * Math.Ceiling( ( double ) itemCount / ( double ) itemsPerRow );

			return new Size( extentWidth, extentHeight );
		}

		public Size ItemSize
		{
			get { return VirtualizingGroupingItemsPanel.GetItemSize( this ); }
		}

		private Rect ItemMargin
		{
			get { return VirtualizingGroupingItemsPanel.GetItemMargin( this ); }
		}

		private int CalculateItemsPerRow( double availableWidth )
		{
			return VirtualizingGroupingItemsPanel.CalculateItemsPerRow( availableWidth, this.ItemSize );
		}

		public static int CalculateItemsPerRow( double availableWidth, Size itemSize )
		{
			// There is at least one item per row, even when the width is smaller than one cell.
			// Example: a width of 50 with 70-wide cells gives 1.
			return Math.Max( 1, ( int ) Math.Floor( availableWidth / itemSize.Width ) );
		}

		private struct MeasureConstraints : IEquatable<MeasureConstraints>
		{
			public Size AvailableSize;
			public int FirstVisibleItemIndex;
			public int LastVisibleItemIndex;
			public int ItemCount;
			public Size ItemSize;

			/// <summary>
			/// Compares all five fields exactly, including both sizes, so any change in width,
			/// visible range, count or cell size forces a new generation pass.
			/// </summary>
			public bool Equals( MeasureConstraints other )
			{
				return this.AvailableSize == other.AvailableSize
					&& this.FirstVisibleItemIndex == other.FirstVisibleItemIndex
					&& this.LastVisibleItemIndex == other.LastVisibleItemIndex
					&& this.ItemCount == other.ItemCount
					&& this.ItemSize == other.ItemSize;
			}
		}
	}
}
