/*
 * Lays out the children in ColumnCount side-by-side columns, filling each column from top to
 * bottom in child order. Measuring and arranging use the same split: each column takes the ceiling
 * of the remaining children divided by the remaining columns, so the earlier columns take any
 * extra children. Measuring reports the tallest column's height, and arranging stacks each
 * column's children at the heights found while measuring.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class AssetPanel : Panel
    {
        /// <summary>
        /// Defaults to 1. With zero or a negative value, neither layout loop runs, so no child is
        /// measured or arranged.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register("ColumnCount", typeof(Int32), typeof(AssetPanel), new UIPropertyMetadata(1));

        public Int32 ColumnCount
        {
            get { return (Int32)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        /// <summary>
        /// Layouts the asset list
        /// </summary>
        private void ArrangeColumn(Double left, Double width, Int32 start, Int32 end)
        {
            // The offset restarts at the top for each column. Each child is stacked at the
            // DesiredSize height set by MeasureOverride, so this relies on MeasureOverride having
            // run first.
            Double offsetY = 0.0;
            var children = this.InternalChildren;
            for (var i = start; i < end; i++)
            {
                var child = children[i];
                if (null != child)
                {
                    var height = child.DesiredSize.Height;
                    child.Arrange(new Rect(left, offsetY, width, height));
                    offsetY += height;
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            int childsCount = InternalChildren.Count;
            int prevLastChild = 0;
            int lastChild;
            Double colWidth = ((Double)ColumnCount > 0) ? finalSize.Width / (Double)ColumnCount : 0;
            for (int i = 0; i < ColumnCount; i++)
            {
                // For example, 7 children in 3 columns: ceil(7/3)=3 gives children 0 to 3,
                // ceil(4/2)=2 gives 3 to 5, and ceil(2/1)=2 gives 5 to 7, a 3/2/2 split.
                lastChild = Convert.ToInt32(Math.Ceiling((Double)(childsCount - prevLastChild) / (Double)(ColumnCount - i))) + prevLastChild;
                ArrangeColumn(i * colWidth, colWidth, prevLastChild, lastChild);
                prevLastChild = lastChild;
            }
            return finalSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = new Size(constraint.Width, 0.0);
            var children = this.InternalChildren;
            var childrenCount = children.Count;
            var lastChild = 0;
            var previousLast = 0;
            // An unbounded width is passed as infinity to every child. Otherwise each child gets
            // an equal share of the width.
            var columnWidth = Double.IsInfinity(constraint.Width) ? constraint.Width : ((Double)ColumnCount > 0 ? constraint.Width / (Double)ColumnCount : 0);
            for (int i = 0; i < ColumnCount; i++)
            {
                lastChild = Convert.ToInt32(Math.Ceiling((Double)(childrenCount - previousLast) / (Double)(ColumnCount - i))) + previousLast;

                Double lWidth = 0.0;

                // The loop advances previousLast itself, so it already holds the next column's
                // start. It is also capped at the child count.
                for (; previousLast < lastChild && previousLast < childrenCount; ++previousLast)
                {
                    var child = children[previousLast];
                    if (null != child)
                    {
                        child.Measure(new Size(columnWidth, constraint.Height));
                        // Despite its name, lWidth adds up the children's heights, giving this
                        // column's total height.
                        lWidth += child.DesiredSize.Height;
                    }
                }
                size.Height = Math.Max(size.Height, lWidth);
            }
            // An infinite desired size cannot be returned from measuring, so any infinity is
            // reported as 0.
            size.Height = (Double.IsInfinity(size.Height) ? 0.0 : size.Height);
            size.Width = (Double.IsInfinity(size.Width) ? 0.0 : size.Width);
            return size;
        }
    }
}
