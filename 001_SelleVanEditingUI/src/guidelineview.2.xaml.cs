using SelleVan.Editing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public partial class GuideLineView : UserControl
    {
        /// <summary>
        /// InnerGrid's width and height follow these two values. The default of 1 keeps the picture
        /// area nonzero until a real size is set.
        /// </summary>
        public static readonly DependencyProperty InnerWidthProperty = DependencyProperty.Register("InnerWidth", typeof(double), typeof(GuideLineView), new FrameworkPropertyMetadata(1d));
        public static readonly DependencyProperty InnerHeightProperty = DependencyProperty.Register("InnerHeight", typeof(double), typeof(GuideLineView), new FrameworkPropertyMetadata(1d));
        public static readonly DependencyProperty IsRulerProperty = DependencyProperty.Register("IsRuler", typeof(bool), typeof(GuideLineView), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsGuideLineProperty = DependencyProperty.Register("IsGuideLine", typeof(bool), typeof(GuideLineView), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// GuideLines has no default value. While it is null, new lines are silently dropped and
        /// the ItemsControl draws nothing.
        /// </summary>
        public static readonly DependencyProperty GuideLinesProperty = DependencyProperty.Register("GuideLines", typeof(ObservableCollection<GuideLine>), typeof(GuideLineView), new FrameworkPropertyMetadata());

        public double InnerWidth
        {
            get { return (double)GetValue(InnerWidthProperty); }
            internal set { SetValue(InnerWidthProperty, value); }
        }

        public double InnerHeight
        {
            get { return (double)GetValue(InnerHeightProperty); }
            internal set { SetValue(InnerHeightProperty, value); }
        }

        public bool IsRuler
        {
            get { return (bool)GetValue(IsRulerProperty); }
            internal set { SetValue(IsRulerProperty, value); }
        }

        public bool IsGuideLine
        {
            get { return (bool)GetValue(IsGuideLineProperty); }
            internal set { SetValue(IsGuideLineProperty, value); }
        }

        public ObservableCollection<GuideLine> GuideLines
        {
            get { return (ObservableCollection<GuideLine>)GetValue(GuideLinesProperty); }
            internal set { SetValue(GuideLinesProperty, value); }
        }

        public GuideLineView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The pointer is read relative to OuterGrid rather than taken from the drag delta. The
        /// thumb sits in the ruler outside OuterGrid, and this keeps the preview line under the
        /// pointer.
        /// </summary>
        private void AddVerticalGuideLine_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Point point = Mouse.GetPosition(OuterGrid);
            UpdateVerGuideLineUI(point.X, true);
        }

        /// <summary>
        /// The preview line is hidden before the add is tried, so it disappears even when the drop
        /// is rejected.
        /// </summary>
        private void AddVerticalGuideLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Point point = Mouse.GetPosition(OuterGrid);
            UpdateVerGuideLineUI(point.X, false);
            AddVerGuideLine(point.X, point.Y);
        }

        /// <summary>
        /// Places the dashed preview line at x in OuterGrid coordinates. It is hidden when
        /// isVisible is false or when x is within 1 px of either edge.
        /// </summary>
        private void UpdateVerGuideLineUI(double position, bool isVisible)
        {
            var line = VerticalThumbDashLine;
            var maxx = OuterGrid.ActualWidth - 1;
            var minx = 1;
            if (!isVisible || position > maxx || position < minx)
            {
                line.Opacity = 0;
                return;
            }

            line.Margin = new Thickness(position, 0, 0, 0);
            line.Opacity = 1;
        }

        /// <summary>
        /// Adds a vertical line at the drop point, stored as a fraction of InnerGrid's width. Both
        /// axes are checked, so a drop still over a ruler or within 1 px of any OuterGrid edge adds
        /// nothing and returns false.
        /// </summary>
        private bool AddVerGuideLine(double x, double y)
        {
            //因为输入点是线的原点，所以原点为1的视为无效
            var maxy = OuterGrid.ActualHeight - 1;
            var miny = 1;
            var maxx = OuterGrid.ActualWidth - 1;
            if (y > maxy || y < miny || x > maxx || x < miny)
            {
                return false;
            }

            // InnerGrid is centred in the same cell, so the translation removes the centring
            // offset. For example, with OuterGrid 800 wide, InnerGrid 600 and x 250, the result is
            // 150 / 600 = 0.25. A drop beside the picture gives a value outside 0..1.
            var elePoint = OuterGrid.TranslatePoint(new Point(x, y), InnerGrid);
            var pos = elePoint.X / InnerGrid.ActualWidth;

            // The method returns true even when there is no collection to add to.
            if (GuideLines != null)
            {
                GuideLines.Add(new GuideLine(GuideLineType.Vertical, pos));
            }
            return true;
        }

        private void AddHorizontalGuideLine_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Point point = Mouse.GetPosition(OuterGrid);
            UpdateHorGuideLineUI(point.Y, true);
        }

        private void AddHorizontalGuideLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Point point = Mouse.GetPosition(OuterGrid);
            UpdateHorGuideLineUI(point.Y, false);
            AddHorGuideLine(point.X, point.Y);
        }

        /// <summary>
        /// Horizontal twin of UpdateVerGuideLineUI, using y against OuterGrid's height.
        /// </summary>
        public void UpdateHorGuideLineUI(double position, bool isVisible)
        {            
            var line = HorizontalThumbDashLine;
            var maxy = OuterGrid.ActualHeight - 1;
            var miny = 1;

            if (!isVisible || position > maxy || position < miny)
            {
                line.Opacity = 0;
                return;
            }

            line.Margin = new Thickness(0, position, 0, 0);
            line.Opacity = 1;
        }

        /// <summary>
        /// Adds a horizontal line at the drop point as a fraction of InnerGrid's height. Drops
        /// within 1 px of any OuterGrid edge are rejected.
        /// </summary>
        private bool AddHorGuideLine(double x, double y)
        {
            //因为输入点是线的原点，所以原点为1的视为无效
            var maxy = OuterGrid.ActualHeight - 1;
            var miny = 1;
            var maxx = OuterGrid.ActualWidth - 1;
            if (y > maxy || y < miny || x > maxx || x < miny)
            {
                return false;
            }

            var elePoint = OuterGrid.TranslatePoint(new Point(x, y), InnerGrid);
            var pos = elePoint.Y / InnerGrid.ActualHeight;

            if (GuideLines != null)
            {
                GuideLines.Add(new GuideLine(GuideLineType.Horizontal, pos));
            }
            return true;
        }

        /// <summary>
        /// Moves an existing line to the drop point. A drop within 1 px of an OuterGrid edge
        /// removes the line instead, which is how dragging a line off the picture deletes it.
        /// </summary>
        public bool MoveHorGuideLine(GuideLine guideLine, double x, double y)
        {
            //因为输入点是线的原点，所以原点为1的视为无效
            var maxy = OuterGrid.ActualHeight - 1;
            var miny = 1;
            var maxx = OuterGrid.ActualWidth - 1;
            if (y > maxy || y < miny || x > maxx || x < miny)
            {
                if (GuideLines != null && GuideLines.Contains(guideLine))
                {
                    GuideLines.Remove(guideLine);
                }
                return false;
            }

            // Same conversion as when adding. For example, with OuterGrid 600 high, InnerGrid 400
            // and y 200, the result is 100 / 400 = 0.25.
            var elePoint = OuterGrid.TranslatePoint(new Point(x, y), InnerGrid);
            var pos = elePoint.Y / InnerGrid.ActualHeight;
            guideLine.Position = pos;

            return true;
        }

        /// <summary>
        /// Vertical twin of MoveHorGuideLine. An out-of-range drop removes the line and returns
        /// false.
        /// </summary>
        public bool MoveVerGuideLine(GuideLine guideLine, double x, double y)
        {
            //因为输入点是线的原点，所以原点为1的视为无效
            var maxy = OuterGrid.ActualHeight - 1;
            var miny = 1;
            var maxx = OuterGrid.ActualWidth - 1;
            if (y > maxy || y < miny || x > maxx || x < miny)
            {
                if (GuideLines != null && GuideLines.Contains(guideLine))
                {
                    GuideLines.Remove(guideLine);
                }
                return false;
            }

            var elePoint = OuterGrid.TranslatePoint(new Point(x, y), InnerGrid);
            var pos = elePoint.X / InnerGrid.ActualWidth;
            guideLine.Position = pos;

            return true;
        }

        /// <summary>
        /// The thumb's DataContext is its GuideLine. During the drag only the preview line moves;
        /// Position changes only when the drag completes.
        /// </summary>
        private void GuideLineThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var guideLine = (sender as FrameworkElement).DataContext as GuideLine;
            if (guideLine != null)
            {
                if (guideLine.Type == GuideLineType.Horizontal)
                {
                    Point point = Mouse.GetPosition(OuterGrid);
                    UpdateHorGuideLineUI(point.Y, true);
                }
                else
                {
                    Point point = Mouse.GetPosition(OuterGrid);
                    UpdateVerGuideLineUI(point.X, true);
                }
            }
        }

        /// <summary>
        /// The pointer is read once, so the hidden preview and the stored move use the same point.
        /// </summary>
        private void GuideLineThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Point point = Mouse.GetPosition(OuterGrid);
            var guideLine = (sender as FrameworkElement).DataContext as GuideLine;
            if (guideLine != null)
            {
                if (guideLine.Type == GuideLineType.Horizontal)
                {
                    UpdateHorGuideLineUI(point.Y, false);
                    MoveHorGuideLine(guideLine, point.X, point.Y);
                }
                else
                {
                    UpdateVerGuideLineUI(point.X, false);
                    MoveVerGuideLine(guideLine, point.X, point.Y);
                }
            }
        }
    }

    /// <summary>
    /// Left margin for a vertical line. values are the ItemsControl width, InnerWidth and Position.
    /// For example, 800, 600 and 0.5 give (800 - 600) / 2 + 600 * 0.5 = 400. Any value that is not
    /// a double makes the cast throw, and null is returned.
    /// </summary>
    public class VerGuideLineMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var innerWidth = (double)values[0];
                var guideLineWidth = (double)values[1];
                var pos = (double)values[2];
                return new Thickness((innerWidth - guideLineWidth) / 2 + guideLineWidth * pos, 0, 0, 0);
            }
            catch
            { }
            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Top margin for a horizontal line, using the same formula on heights. For example, 600, 400
    /// and 0.25 give 100 + 100 = 200.
    /// </summary>
    public class HorGuideLineMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var innerHeight = (double)values[0];
                var guideLineHeight = (double)values[1];
                var pos = (double)values[2];
                var height = (innerHeight - guideLineHeight) / 2 + guideLineHeight * pos;
                return new Thickness(0, height, 0, 0);
            }
            catch
            { }
            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Offset of the ruler's zero point, half the width difference. For example, 800 and 600 give
    /// 100. A bad input gives 0.
    /// </summary>
    public class RulerZeroPointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var guidelineWidth = (double)values[0];
                var rulerWidth = (double)values[1];
                return (guidelineWidth - rulerWidth) / 2;
            }
            catch { }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Chooses the template by line type. Any other item or type gets null. container is only used
    /// when item is a GuideLine.
    /// </summary>
    public class GuideLineTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            GuideLine guideLine = item as GuideLine;
            FrameworkElement element = container as FrameworkElement;
            DataTemplate dataTemplate = null;

            if (guideLine != null)
            {
                if (guideLine.Type == GuideLineType.Horizontal)
                {
                    dataTemplate = element.FindResource("HorizontalGuideLineTemplate") as DataTemplate;
                }
                else if (guideLine.Type == GuideLineType.Vertical)
                {
                    dataTemplate = element.FindResource("VerticalGuideLineTemplate") as DataTemplate;
                }
            }
            return dataTemplate;
        }
    }


}
