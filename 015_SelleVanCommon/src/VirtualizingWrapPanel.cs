using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SelleVan.Common
{
	/// <summary>Simular to Silverlight <see cref="T:System.Windows.Controls.VirtualizingStackPanel" /> except it uses multiple columns for layout.</summary>
	public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
	{
		/// <summary>
		/// Both item lengths must be finite and at least 5; IsValidLength rejects anything else
		/// before it is stored. Changing either length re-runs measure, because per-run counts and
		/// the extent depend on it.
		/// </summary>
		public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(70.0, FrameworkPropertyMetadataOptions.AffectsMeasure), IsValidLength);

		public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(70.0, FrameworkPropertyMetadataOptions.AffectsMeasure), IsValidLength);

		/// <summary>
		/// The public offsets are dependency properties so that changes reach OnOffsetChanged,
		/// which re-runs measure. The private fields below hold the last clamped value.
		/// </summary>
		public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(0.0, OnOffsetChanged));

		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(VirtualizingWrapPanel), new PropertyMetadata(0.0, OnOffsetChanged));

		private ItemsControl itemsOwner;

		private Size extent;

		private Size viewport;

		/// <summary>
		/// Line and page scrolling start from this clamped field rather than from HorizontalOffset,
		/// so both must be kept in step through SetHorizontalOffset.
		/// </summary>
		private double horizontalOffset;

		private double verticalOffset;

		public bool CanHorizontallyScroll { get; set; }

		public bool CanVerticallyScroll { get; set; }

		public double ExtentHeight => extent.Height;

		public double ExtentWidth => extent.Width;

		public double HorizontalOffset
		{
			get
			{
				return (double)GetValue(HorizontalOffsetProperty);
			}
			set
			{
				SetValue(HorizontalOffsetProperty, value);
			}
		}

		public double VerticalOffset
		{
			get
			{
				return (double)GetValue(VerticalOffsetProperty);
			}
			set
			{
				SetValue(VerticalOffsetProperty, value);
			}
		}

		protected ItemsControl ItemsOwner
		{
			get
			{
				return itemsOwner;
			}
			set
			{
				if (value != itemsOwner)
				{
					itemsOwner = value;
				}
			}
		}

		public double ViewportHeight => viewport.Height;

		public double ViewportWidth => viewport.Width;

		public ScrollViewer ScrollOwner { get; set; }

		[TypeConverter(typeof(LengthConverter))]
		public double ItemWidth
		{
			get
			{
				return (double)GetValue(ItemWidthProperty);
			}
			set
			{
				SetValue(ItemWidthProperty, value);
			}
		}

		[TypeConverter(typeof(LengthConverter))]
		public double ItemHeight
		{
			get
			{
				return (double)GetValue(ItemHeightProperty);
			}
			set
			{
				SetValue(ItemHeightProperty, value);
			}
		}

		public VirtualizingWrapPanel()
		{
		}

		/// <summary>
		/// Public entry point for scrolling the run that holds the item at index into view.
		/// </summary>
		public void ScrollIndexIntoView(int index)
		{
			BringIndexIntoView(index);
		}

		/// <summary>
		/// Invoked when the <see cref="T:System.Windows.Media.Visual"/> for the
		/// <see cref="T:System.Windows.Controls.Primitives.VirtualizingPanel"/> is initialized.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.RoutedEventArgs"/> for the event.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// The owner is cached once here, and MeasureOverride throws if it is still null by
			// then.
			ItemsOwner = GetOwnerItemsControl();
		}

		/// <summary>
		/// Gets the owning items control for this virtualizing panel.
		/// </summary>
		/// <returns>The owning <see cref="T:System.Windows.Controls.ItemsControl"/>, or <see langword="null"/>
		/// if there is none.</returns>
		protected ItemsControl GetOwnerItemsControl()
		{
			return ItemsControl.GetItemsOwner(this);
		}

		/// <summary>
		/// Responds to Microsoft.Windows.Controls.ItemContainerGenerator.ItemsChanged in order to
		/// call Microsoft.Windows.Controls.VirtualizingPanel.RemoveInternalChildRange``1(System.Int32,System.Int32)
		/// when appropriate.
		/// </summary>
		protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
		{
			// Remove, Replace and Move take away the containers that are realized at the given
			// position. Add and Reset fall through to default and realize nothing; the next
			// measure generates what is visible.
			switch (args.Action)
			{
			default:
				return;
			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
				RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
				break;
			}
		}

		/// <summary>
		/// Scrolls just far enough that the row or column holding the item with the specified index
		/// comes into the viewport.
		/// </summary>
		/// <param name="index">The index.</param>
		protected override void BringIndexIntoView(int index)
		{
			// Vertical mode uses rows sized to the extent width, and horizontal mode uses columns
			// sized to the extent height. With ItemHeight 70 and row 3 above the view, the offset
			// becomes 3 * 70 + 10 = 220, and CheckVerticalOffset then clamps it.
			if (CanVerticallyScroll)
			{
				int itemsPerRow = CalculateItemsPerRow(ExtentWidth);
				int row = index / itemsPerRow;
				CalculateVisibleRows(out var firstVisibleRow, out var lastVisibleRow);
				if (row < firstVisibleRow)
				{
					SetVerticalOffset((double)row * ItemHeight + 10.0, animate: false);
				}
				else if (row >= lastVisibleRow)
				{
					// This puts the bottom of the row at the bottom of the viewport. For row 5,
					// ItemHeight 70 and viewport 300, the offset is 6 * 70 - 300 + 10 = 130.
					SetVerticalOffset((double)(row + 1) * ItemHeight - viewport.Height + 10.0, animate: false);
				}
			}
			else
			{
				int itemsPerColumn = CalculateItemsPerColumn(ExtentHeight);
				int column = index / itemsPerColumn;
				CalculateVisibleColumns(out var firstVisibleColumn, out var lastVisibleColumn);
				if (column < firstVisibleColumn)
				{
					SetHorizontalOffset((double)column * ItemWidth + 10.0, animate: false);
				}
				else if (column >= lastVisibleColumn)
				{
					SetHorizontalOffset((double)(column + 1) * ItemWidth - viewport.Width + 10.0, animate: false);
				}
			}
		}

		/// <summary>
		/// Measures the children of the panel in preparation for arranging them during the
		/// <see cref="M:System.Windows.FrameworkElement.ArrangeOverride(System.Windows.Size)"/> pass.
		/// </summary>
		/// <param name="availableSize">Indicates an upper limit size that should not be exceeded.</param>
		/// <returns>
		/// A <see cref="T:System.Windows.Size"/> that represents the desired size of the element.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (ItemsOwner == null)
			{
				throw new InvalidOperationException("Panel must be child of items control");
			}
			// Steps run in this order: extent, then viewport, then the offset clamp, then
			// realization. The visible range depends on the clamped offsets and on the new
			// viewport.
			int count = ItemsOwner.Items.Count;
			Size newExtent = CalculateExtent(availableSize, count);
			if (newExtent != extent)
			{
				extent = newExtent;
				InvalidateScrollInfo();
			}
			// The viewport never exceeds the extent, so when there are fewer items than the panel
			// can show, CheckVerticalOffset forces the offset to 0.
			Size newViewport = new Size(Math.Min(extent.Width, availableSize.Width), Math.Min(extent.Height, availableSize.Height));
			if (newViewport != viewport)
			{
				viewport = newViewport;
				InvalidateScrollInfo();
			}
			double verticalOffset = VerticalOffset;
			double checkedVerticalOffset = CheckVerticalOffset(verticalOffset);
			if (verticalOffset != checkedVerticalOffset)
			{
				// This passes the unclamped value on purpose; SetVerticalOffset clamps it again
				// against the new extent and viewport.
				SetVerticalOffset(verticalOffset, animate: false);
			}
			double horizontalOffset = HorizontalOffset;
			double checkedHorizontalOffset = CheckHorizontalOffset(horizontalOffset);
			if (horizontalOffset != checkedHorizontalOffset)
			{
				SetHorizontalOffset(horizontalOffset, animate: false);
			}
			// The focused item's container is kept realized even when it is scrolled out of view,
			// so keyboard focus is not lost when its container is removed.
			int focusedIndex = -1;
			IInputElement focusedElement = Keyboard.FocusedElement;
			if (focusedElement is UIElement)
			{
				ContentControl contentControl = focusedElement as ContentControl;
				if (contentControl != null && ItemsOwner != null)
				{
					focusedIndex = ItemsOwner.Items.IndexOf(contentControl.Content);
				}
			}
			int firstVisibleColumn;
			int lastVisibleColumn;
			int itemsPerRun;
			if (CanHorizontallyScroll)
			{
				CalculateVisibleColumns(out firstVisibleColumn, out lastVisibleColumn);
				itemsPerRun = CalculateItemsPerColumn(ExtentHeight);
			}
			else
			{
				CalculateVisibleRows(out firstVisibleColumn, out lastVisibleColumn);
				itemsPerRun = CalculateItemsPerRow(ExtentWidth);
			}
			// The names say columns, but in vertical mode these hold rows. itemsPerRun is the
			// number of items in one row or one column.
			int firstItemIndex = firstVisibleColumn * itemsPerRun;
			int lastItemIndex = Math.Max(lastVisibleColumn * itemsPerRun - 1, 0);
			int lastFocusItemIndex = -1;
			int firstFocusItemIndex = -1;
			if (focusedIndex != -1 && (focusedIndex < firstItemIndex || focusedIndex > lastItemIndex))
			{
				// Realizes the run before and the run after the focused run. With 4 per row and
				// focus at index 13 (run 3), this covers items 8 to 19.
				int focusedRun = focusedIndex / itemsPerRun;
				firstFocusItemIndex = Math.Max(focusedRun - 1, 0) * itemsPerRun;
				lastFocusItemIndex = Math.Max(((focusedRun + 1 + 1) * itemsPerRun) - 1, 0);
			}
			// One extra run on each side is realized as a buffer. With 4 per row and visible rows
			// 2 to 5, items 4 to 23 are generated.
			firstVisibleColumn = Math.Max(firstVisibleColumn - 1, 0);
			lastVisibleColumn++;
			firstItemIndex = firstVisibleColumn * itemsPerRun;
			lastItemIndex = Math.Max(lastVisibleColumn * itemsPerRun - 1, 0);
			if (ItemsOwner != null && ItemsOwner.Items.Count > 0)
			{
				GenerateVisuals(ItemsOwner, firstItemIndex, lastItemIndex);
				// The first and last items always stay realized, and CleanUpItems keeps them too.
				// Both lists must agree, or these containers are churned on every measure.
				GenerateVisuals(ItemsOwner, 0, 0);
				GenerateVisuals(ItemsOwner, ItemsOwner.Items.Count - 1, ItemsOwner.Items.Count - 1);
				if (firstFocusItemIndex != -1 && lastFocusItemIndex != -1)
				{
					GenerateVisuals(ItemsOwner, firstFocusItemIndex, lastFocusItemIndex);
				}
			}
			CleanUpItems(ItemsOwner, firstItemIndex, lastItemIndex, firstFocusItemIndex, lastFocusItemIndex);
			return extent;
		}

		private static bool IsValidLength(object value)
		{
			try
			{
				double length = (double)value;
				// A length must be at least 5, finite and not NaN. A value that is not a double
				// fails the cast and is rejected instead of throwing.
				return length >= 5.0 && !double.IsInfinity(length) && !double.IsNaN(length);
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
		/// </summary>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			IItemContainerGenerator itemContainerGenerator = ItemContainerGenerator;
			// Children are always placed row by row from finalSize.Width, whichever scroll mode is
			// used for measuring.
			int itemsPerRow = CalculateItemsPerRow(finalSize.Width);
			Size itemSize = new Size(ItemWidth, ItemHeight);
			for (int i = 0; i < InternalChildren.Count; i++)
			{
				UIElement child = InternalChildren[i];
				// Child i's generator position is (i, 0), so this maps each realized container
				// back to its item index.
				int itemIndex = itemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
				int row = itemIndex / itemsPerRow;
				int column = itemIndex % itemsPerRow;
				child.Arrange(new Rect((double)column * itemSize.Width - HorizontalOffset, (double)row * itemSize.Height - VerticalOffset, itemSize.Width, itemSize.Height));
			}
			return finalSize;
		}

		/// <summary>
		/// Generates the visuals.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="firstItemIndex">First index of the item.</param>
		/// <param name="lastItemIndex">Last index of the item.</param>
		private void GenerateVisuals(ItemsControl itemsControl, int firstItemIndex, int lastItemIndex)
		{
			int count = itemsControl.Items.Count;
			if (firstItemIndex >= count)
			{
				return;
			}
			UIElementCollection internalChildren = InternalChildren;
			IItemContainerGenerator itemContainerGenerator = ItemContainerGenerator;
			GeneratorPosition generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(firstItemIndex);
			// A nonzero offset means firstItemIndex is not realized yet, so its new container goes
			// after the realized child at Index.
			int childIndex = ((generatorPosition.Offset != 0) ? (generatorPosition.Index + 1) : generatorPosition.Index);
			using (itemContainerGenerator.StartAt(generatorPosition, GeneratorDirection.Forward, allowStartAtRealizedItem: true))
			{
				for (int i = firstItemIndex; i <= lastItemIndex; i++)
				{
					bool newlyRealized;
					// GenerateNext returns null once the items run out, which ends the range early
					// when lastItemIndex is past the end.
					UIElement child = itemContainerGenerator.GenerateNext(out newlyRealized) as UIElement;
					if (child == null)
					{
						break;
					}
					if (newlyRealized)
					{
						if (childIndex >= internalChildren.Count)
						{
							AddInternalChild(child);
						}
						else
						{
							InsertInternalChild(childIndex, child);
						}
						itemContainerGenerator.PrepareItemContainer(child);
					}
					// Every child is measured at the fixed item size, whatever its own desired
					// size is.
					child.Measure(new Size(ItemWidth, ItemHeight));
					childIndex++;
				}
			}
		}

		/// <summary>
		/// Cleans up the items.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="firstVisibleItemIndex">First index of the visible item.</param>
		/// <param name="lastVisibleItemIndex">Last index of the visible item.</param>
		/// <param name="firstFocusItemIndex">First index of the focus item.</param>
		/// <param name="lastFocusItemIndex">Last index of the focus item.</param>
		private void CleanUpItems(ItemsControl itemsControl, int firstVisibleItemIndex, int lastVisibleItemIndex, int firstFocusItemIndex, int lastFocusItemIndex)
		{
			UIElementCollection internalChildren = InternalChildren;
			IItemContainerGenerator itemContainerGenerator = ItemContainerGenerator;
			// The loop walks backwards so that removing a child does not shift the indices still
			// to be visited.
			for (int childIndex = internalChildren.Count - 1; childIndex >= 0; childIndex--)
			{
				GeneratorPosition itemGeneratorPosition = new GeneratorPosition(childIndex, 0);
				int itemIndex = itemContainerGenerator.IndexFromGeneratorPosition(itemGeneratorPosition);
				if ((firstFocusItemIndex != -1 && lastFocusItemIndex != -1 && itemIndex >= firstFocusItemIndex && itemIndex <= lastFocusItemIndex) || (itemIndex >= firstVisibleItemIndex && itemIndex <= lastVisibleItemIndex) || itemIndex == 0 || (itemsControl != null && itemIndex == itemsControl.Items.Count - 1))
				{
					continue;
				}
				// The generator entry is removed before the child so that the generator and
				// InternalChildren stay aligned by index.
				itemContainerGenerator.Remove(itemGeneratorPosition, 1);
				RemoveInternalChildRange(childIndex, 1);
			}
		}

		/// <summary>
		/// Invalidates the scroll info.
		/// </summary>
		private void InvalidateScrollInfo()
		{
			if (ScrollOwner != null)
			{
				ScrollOwner.InvalidateScrollInfo();
			}
		}

		/// <summary>
		/// Determines whether the specified element is easily visible to the user without scrolling
		/// the client.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		///   <c>true</c> if the specified element is visible; otherwise, <c>false</c>.
		/// </returns>
		private bool IsCompletelyVisible(FrameworkElement element)
		{
			if (element != null && IsAncestorOf(element))
			{
				Rect bounds = new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight);
				bounds = element.TransformToAncestor(this).TransformBounds(bounds);
				Rect rect = new Rect(0.0, 0.0, ViewportWidth, ViewportHeight);
				return rect.Contains(bounds);
			}
			return false;
		}

		/// <summary>
		/// Calculates the extent.
		/// </summary>
		/// <param name="availableSize">Size of the available.</param>
		/// <param name="itemCount">The item count.</param>
		/// <returns>Size.</returns>
		private Size CalculateExtent(Size availableSize, int itemCount)
		{
			return CalculateExtent(availableSize, new Size(ItemWidth, ItemHeight), itemCount);
		}

		/// <summary>
		/// Calculates the extent.
		/// </summary>
		/// <param name="availableSize">Size of the available.</param>
		/// <param name="itemSize">Size of the item.</param>
		/// <param name="itemCount">The item count.</param>
		/// <returns>Size.</returns>
		private Size CalculateExtent(Size availableSize, Size itemSize, int itemCount)
		{
			return (!CanHorizontallyScroll) ? CalculateExtentVerticalScrollMode(availableSize.Width, itemSize, itemCount) : CalculateExtentHorizontalScrollMode(availableSize.Height, itemSize, itemCount);
		}

		/// <summary>
		/// Calculates the extent of all items in vertical scroll mode.
		/// </summary>
		/// <param name="availableWidth">The available width.</param>
		/// <param name="itemSize">Size of the item.</param>
		/// <param name="itemCount">The item count.</param>
		/// <returns>Size.</returns>
		public static Size CalculateExtentVerticalScrollMode(double availableWidth, Size itemSize, int itemCount)
		{
			int itemsPerRow = CalculateItemsPerRun(availableWidth, itemSize.Width);
			// Example: width 300, item 70x70 and 10 items give 4 per row and ceil(10/4) = 3 rows,
			// so the extent is 280 x 210.
			return new Size((double)itemsPerRow * itemSize.Width, itemSize.Height * Math.Ceiling((double)itemCount / (double)itemsPerRow));
		}

		/// <summary>
		/// Calculates the extent of all items in horizontal scroll mode.
		/// </summary>
		/// <param name="availableHeight">Height of the available.</param>
		/// <param name="itemSize">Size of the item.</param>
		/// <param name="itemCount">The item count.</param>
		/// <returns>Size.</returns>
		public static Size CalculateExtentHorizontalScrollMode(double availableHeight, Size itemSize, int itemCount)
		{
			int itemsPerColumn = CalculateItemsPerRun(availableHeight, itemSize.Height);
			return new Size(itemSize.Width * Math.Ceiling((double)itemCount / (double)itemsPerColumn), (double)itemsPerColumn * itemSize.Height);
		}

		/// <summary>
		/// Calculates the items per column.
		/// </summary>
		/// <param name="availableHeight">Height of the available.</param>
		/// <returns>System.Int32.</returns>
		private int CalculateItemsPerColumn(double availableHeight)
		{
			return CalculateItemsPerRun(availableHeight, ItemHeight);
		}

		/// <summary>
		/// Calculates the items per row.
		/// </summary>
		/// <param name="availableWidth">The available width.</param>
		/// <returns>System.Int32.</returns>
		private int CalculateItemsPerRow(double availableWidth)
		{
			return CalculateItemsPerRun(availableWidth, ItemWidth);
		}

		/// <summary>
		/// Calculates the items per run.
		/// </summary>
		/// <param name="runLength">Length of the run.</param>
		/// <param name="itemLength">Length of the item.</param>
		/// <returns>System.Int32.</returns>
		public static int CalculateItemsPerRun(double runLength, double itemLength)
		{
			// At least 1, so the callers' divisions by the run count never divide by zero even
			// when the run is shorter than one item.
			return Math.Max(1, (int)Math.Floor(runLength / itemLength));
		}

		/// <summary>
		/// Calculates the visible rows.
		/// </summary>
		/// <param name="firstVisibleRow">The first visible row.</param>
		/// <param name="lastVisibleRow">The last visible row.</param>
		private void CalculateVisibleRows(out int firstVisibleRow, out int lastVisibleRow)
		{
			firstVisibleRow = Math.Max(0, (int)Math.Floor(VerticalOffset / ItemHeight));
			// Exclusive bound: viewport 300 at offset 100 with height 70 gives rows 1 to 6.
			lastVisibleRow = (int)Math.Ceiling((ViewportHeight + VerticalOffset) / ItemHeight);
		}

		/// <summary>
		/// Calculates the visible columns.
		/// </summary>
		/// <param name="firstVisibleColumn">The first visible column.</param>
		/// <param name="lastVisibleColumn">The last visible column.</param>
		private void CalculateVisibleColumns(out int firstVisibleColumn, out int lastVisibleColumn)
		{
			firstVisibleColumn = Math.Max(0, (int)Math.Floor(HorizontalOffset / ItemWidth));
			lastVisibleColumn = (int)Math.Ceiling((ViewportWidth + HorizontalOffset) / ItemWidth);
		}

		private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			VirtualizingWrapPanel virtualizingWrapPanel = d as VirtualizingWrapPanel;
			// d is always a VirtualizingWrapPanel here, because the callback is only registered on
			// this type's properties.
			if (virtualizingWrapPanel.ScrollOwner != null)
			{
				virtualizingWrapPanel.ScrollOwner.InvalidateScrollInfo();
			}
			virtualizingWrapPanel.InvalidateMeasure();
		}

		/// <summary>
		/// Scrolls the the content within the viewport up by one logical unit.
		/// </summary>
		public void LineUp()
		{
			SetVerticalOffset(verticalOffset - ItemHeight, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport down by one logical unit.
		/// </summary>
		public void LineDown()
		{
			SetVerticalOffset(verticalOffset + ItemHeight, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport left by one logical unit.
		/// </summary>
		public void LineLeft()
		{
			SetHorizontalOffset(horizontalOffset - ItemWidth, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport right by one logical unit.
		/// </summary>
		public void LineRight()
		{
			SetHorizontalOffset(horizontalOffset + ItemWidth, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport up by one logical unit.
		/// </summary>
		public void MouseWheelUp()
		{
			SetVerticalOffset(verticalOffset - ItemHeight, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport down by one logical unit.
		/// </summary>
		public void MouseWheelDown()
		{
			SetVerticalOffset(verticalOffset + ItemHeight, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport left by one logical unit.
		/// </summary>
		public void MouseWheelLeft()
		{
			SetHorizontalOffset(horizontalOffset - ItemWidth, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport right by one logical unit.
		/// </summary>
		public void MouseWheelRight()
		{
			SetHorizontalOffset(horizontalOffset + ItemWidth, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport up by one viewport unit.
		/// </summary>
		public void PageUp()
		{
			PageUp(animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport up by one viewport unit.
		/// </summary>
		public void PageUp(bool animate)
		{
			SetVerticalOffset(verticalOffset - viewport.Height, animate);
		}

		/// <summary>
		/// Scrolls the the content within the viewport down by one viewport unit.
		/// </summary>
		public void PageDown()
		{
			PageDown(animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport down by one viewport unit.
		/// </summary>
		public void PageDown(bool animate)
		{
			SetVerticalOffset(verticalOffset + viewport.Height, animate);
		}

		/// <summary>
		/// Scrolls the the content within the viewport left by one viewport unit.
		/// </summary>
		public void PageLeft()
		{
			SetHorizontalOffset(horizontalOffset - viewport.Width, animate: true);
		}

		/// <summary>
		/// Scrolls the the content within the viewport right by one viewport unit.
		/// </summary>
		public void PageRight()
		{
			SetHorizontalOffset(horizontalOffset + viewport.Width, animate: true);
		}

		/// <summary>
		/// Forces content to scroll until the coordinate space of a System.Windows.Media.Visual object is
		/// visible.
		/// </summary>
		/// <param name="visual">A System.Windows.Media.Visual that becomes visible.</param>
		/// <param name="rectangle">A bounding rectangle that identifies the coordinate space to make visible.</param>
		/// <returns>A System.Windows.Rect that is visible.</returns>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			if (rectangle.Width <= 0.0 || rectangle.Height <= 0.0 || visual == null || visual == this || !IsAncestorOf(visual))
			{
				return Rect.Empty;
			}
			GeneralTransform generalTransform = visual.TransformToAncestor(this);
			rectangle = generalTransform.TransformBounds(rectangle);
			if (rectangle.Top < 0.0)
			{
				SetVerticalOffset(VerticalOffset + rectangle.Top, animate: true);
			}
			else if (rectangle.Bottom >= ViewportHeight)
			{
				SetVerticalOffset(VerticalOffset + (rectangle.Bottom - ViewportHeight), animate: true);
			}
			if (rectangle.Left < 0.0)
			{
				SetHorizontalOffset(HorizontalOffset + rectangle.Left, animate: true);
			}
			else if (rectangle.Right >= ViewportWidth)
			{
				SetHorizontalOffset(HorizontalOffset + (rectangle.Right - ViewportWidth), animate: true);
			}
			return rectangle;
		}

		/// <summary>
		/// Checks the horizontal offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <returns>System.Double.</returns>
		public double CheckHorizontalOffset(double offset)
		{
			// The offset is reset to 0 when it is negative or when everything fits in the
			// viewport. Otherwise it is capped at extent minus viewport.
			if (offset < 0.0 || viewport.Width >= extent.Width)
			{
				offset = 0.0;
			}
			else if (offset + viewport.Width >= extent.Width)
			{
				offset = extent.Width - viewport.Width;
			}
			return offset;
		}

		/// <summary>
		/// Checks the vertical offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <returns>System.Double.</returns>
		public double CheckVerticalOffset(double offset)
		{
			if (offset < 0.0 || viewport.Height >= extent.Height)
			{
				offset = 0.0;
			}
			else if (offset + viewport.Height >= extent.Height)
			{
				offset = extent.Height - viewport.Height;
			}
			return offset;
		}

		/// <summary>
		/// Sets the horizontal offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public void SetHorizontalOffset(double offset)
		{
			SetHorizontalOffset(offset, animate: false);
		}

		/// <summary>
		/// Sets the horizontal offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <param name="animate">if set to <c>true</c> animate.</param>
		public void SetHorizontalOffset(double offset, bool animate)
		{
			horizontalOffset = CheckHorizontalOffset(offset);
			if (HorizontalOffset != horizontalOffset)
			{
				HorizontalOffset = horizontalOffset;
			}
		}

		/// <summary>
		/// Sets the vertical offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		public void SetVerticalOffset(double offset)
		{
			SetVerticalOffset(offset, animate: false);
		}

		/// <summary>
		/// Sets the vertical offset.
		/// </summary>
		/// <param name="offset">The offset.</param>
		/// <param name="animate">if set to <c>true</c> animate.</param>
		public void SetVerticalOffset(double offset, bool animate)
		{
			verticalOffset = CheckVerticalOffset(offset);
			if (VerticalOffset != verticalOffset)
			{
				VerticalOffset = verticalOffset;
			}
		}

		/// <summary>
		/// Called before the System.Windows.UIElement.KeyDown event occurs.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
			default:
				return;
			case Key.Left:
			case Key.Up:
			case Key.Right:
			case Key.Down:
				break;
			}
			IDirectionKeySelector directionKeySelector = DataContext as IDirectionKeySelector;
			if (directionKeySelector != null)
			{
				e.Handled = true;
				int lastestFocusedItemIndex = directionKeySelector.GetLastestFocusedItemIndex();
				int targetIndexForKeyNavigation = GetTargetIndexForKeyNavigation(e.Key, lastestFocusedItemIndex);
				// Targets past either end are ignored, but the key is still marked handled.
				if (targetIndexForKeyNavigation >= 0 && targetIndexForKeyNavigation <= ItemsOwner.Items.Count - 1)
				{
					directionKeySelector.SelectByDirectionKey(targetIndexForKeyNavigation);
					ScrollIndexIntoView(targetIndexForKeyNavigation);
				}
			}
		}

		/// <summary>
		/// Get Target Index for Key NavigationInfo
		/// </summary>
		/// <param name="key"></param>
		/// <param name="latestFocusedIndex"></param>
		/// <returns></returns>
		private int GetTargetIndexForKeyNavigation(Key key, int latestFocusedIndex)
		{
			_ = ItemsOwner.Items.Count;
			int itemsPerRow = CalculateItemsPerRow(ExtentWidth);
			switch (key)
			{
			case Key.Left:
				return latestFocusedIndex - 1;
			case Key.Right:
				return latestFocusedIndex + 1;
			case Key.Up:
				// Up and Down move by a whole row, counted from the extent width as in vertical
				// mode.
				return latestFocusedIndex - itemsPerRow;
			case Key.Down:
				return latestFocusedIndex + itemsPerRow;
			default:
				return -1;
			}
		}
	}
}
