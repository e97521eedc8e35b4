/*
 * Draws ghost boxes over a track during a drag: for each dragged item, a translucent rectangle
 * spanning the track's height, with the item's text near its bottom. The drag code feeds it a list
 * of items and a horizontal offset through UpdateDraggingAdorner and removes it with Detach. The
 * fill follows the skin, being rebuilt when a skin-change event arrives. Drawing stops at the
 * first item that starts beyond the visible right edge of the content scroll viewer.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.Assets.Interface;
    using SelleVan.Common;
    using SelleVan.Editing;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class TrackDraggingAdroner : Adorner
    {
        private UIElement element;
        /// <summary>
        /// Replaced, not copied, by UpdateDraggingAdorner; DraggingItems hands out this same list.
        /// </summary>
        private List<DraggingItem> _draggingItems;
        /// <summary>
        /// The content-track scroll viewer, used to stop drawing past its visible area; null when
        /// no such parent is found.
        /// </summary>
        private ScrollViewer _container;

        /// <summary>
        /// Added to every item's StartOffset, so all boxes shift together as the drag moves.
        /// </summary>
        private double _offset;

        private Brush _renderBrush;
        private Pen _renderPen;
        private Brush _textBrush;


        public TrackDraggingAdroner(UIElement element)
            : base(element)
        {
            this.element = element;
            this.IsHitTestVisible = false;

            _draggingItems = new List<DraggingItem>();


            // The element must already sit under an adorner layer; GetAdornerLayer returns null
            // otherwise, and the next line would then throw.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);

            InitRenderBrush(EditingSolution.Configuration.Editing.IsDarkMode);
            _renderPen = new Pen(new SolidColorBrush(Color.FromArgb(0xff, 0x24, 0x38, 0x42)), 1);
            _textBrush = new SolidColorBrush(Color.FromArgb(0xBB, 0x00, 0x00, 0x00));
            // Frozen brushes and pens cannot be changed, and WPF can then skip watching them for
            // changes.
            _renderPen.Freeze();
            _textBrush.Freeze();

            _container = (element as FrameworkElement).FindParentByName("Timeline_ContentTrackScrollViewer") as ScrollViewer;

            // After a skin change only the fill brush is rebuilt; the pen and text brush keep
            // their colors.
            EditingSolution.GetEvent<SkinChangedEvent>().Subscribe(HandleSkinChanged);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Draws nothing unless the adorned element's DataContext is a TrackViewModel, whose
            // ActualHeight sets the box height.
            TrackViewModel track = (this.element as FrameworkElement).DataContext as TrackViewModel;
            if (track != null)
            {
                foreach (DraggingItem item in _draggingItems)
                {
                    if (_container != null)
                    {
                        if (item.StartOffset + _offset > _container.HorizontalOffset + _container.ActualWidth)
                        {
                            // This return ends the whole loop, so no later item is drawn either.
                            // Example: HorizontalOffset 200 and ActualWidth 800 put the edge at
                            // 1000; an item with StartOffset 950 and offset 60 starts at 1010,
                            // which is past it.
                            return;
                        }
                    }

                    // Duration is used as the width in pixels, so an item with StartOffset 100,
                    // offset 40 and Duration 80 covers x 140 to 220.
                    Rect bounds = new Rect(item.StartOffset + _offset, 0, item.Duration, track.ActualHeight);
                    dc.DrawRectangle(this._renderBrush, _renderPen, bounds);


                    FormattedText formatedText = new FormattedText(
                      item.Text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                      new Typeface("Segoe UI"), 11, _textBrush);


                    // Text sits 5 pixels right of the box's left edge and 17 pixels above the
                    // track's bottom.
                    dc.DrawText(formatedText, new Point(item.StartOffset + _offset + 5, track.ActualHeight - 17));
                }
            }
        }

        /// <summary>
        /// The redraw is asked for only once the adorner is attached to an adorner layer.
        /// </summary>
        internal void UpdateDraggingAdorner(List<DraggingItem> items, double offset)
        {
            this._draggingItems = items;
            _offset = offset;

            if (this.Parent is AdornerLayer)
            {
                this.InvalidateVisual();
            }
        }

        internal List<DraggingItem> DraggingItems
        {
            get { return this._draggingItems; }
        }

        /// <summary>
        /// Removes itself from its layer if it is in one; any exception from the removal is
        /// swallowed.
        /// </summary>
        internal void Detach()
        {
            try
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(this);
                }
            }
            catch
            {
            }
        }

        private void HandleSkinChanged(SkinChangedEventArgs args)
        {
            // Only the brush is swapped; the new color shows at the next render.
            InitRenderBrush(args.IsDarkMode);
        }

        /// <summary>
        /// Dark mode gets a vertical gradient between two half-transparent colors, top to bottom;
        /// otherwise a half-transparent solid blue-gray fill.
        /// </summary>
        private void InitRenderBrush(bool isDarkMode)
        {
            if (isDarkMode)
            {
                this._renderBrush = new LinearGradientBrush(
                    new GradientStopCollection()
                    {
                        new GradientStop((Color)ColorConverter.ConvertFromString("#7F4A585E"), 0),
                        new GradientStop((Color)ColorConverter.ConvertFromString("#7F9BB7C4"), 1)
                    },
                    new Point(0.5, 0),
                    new Point(0.5, 1));
            }
            else
            {
                this._renderBrush = new SolidColorBrush(Color.FromArgb(127, 61, 116, 143));
            }
        }
    }

}
