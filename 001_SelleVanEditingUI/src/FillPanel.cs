/*
 * Lays out its children as a vertical stack of sections, each reserving HeaderHeight for a header
 * and, when opened, a share of the height left over. MeasureOverride decides each visible child's
 * height, writes the content part to the ContentDesizedHeight attached property and records the
 * full slot height in a dictionary. ArrangeOverride then reads that dictionary to place the
 * children top to bottom at full width. Between passes the panel remembers whether it has split
 * the height yet and how many children were opened last time, so it can keep the existing content
 * heights when they still fill the space.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public class FillPanel : Panel
    {
        /// <summary>
        /// Attached to each child: an opened child gets a share of the free height, a closed one
        /// only its header. Defaults to true, so children start opened, and a change re-measures
        /// the parent panel.
        /// </summary>
        public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.RegisterAttached("IsOpened", typeof(Boolean), typeof(FillPanel), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsParentMeasure, IsOpenedChanged));

        /// <summary>
        /// Provides set for children ContentDesizedHeight attribute.
        /// </summary>
        public static readonly DependencyProperty ContentDesizedHeightProperty = DependencyProperty.RegisterAttached("ContentDesizedHeight", typeof(Double), typeof(FillPanel), new UIPropertyMetadata(-1d));

        /// <summary>
        /// Provides set for children MinOpenHeight attribute.
        /// </summary>
        public static readonly DependencyProperty MinOpenHeightProperty = DependencyProperty.RegisterAttached("MinOpenHeight", typeof(Double), typeof(FillPanel), new UIPropertyMetadata(0d));

        /// <summary>
        /// Attached to each child; when false the child is collapsed during measure and skipped in
        /// both measure and arrange, so it takes no height, not even a header.
        /// </summary>
        public static readonly DependencyProperty IsChildVisibleProperty = DependencyProperty.RegisterAttached("IsChildVisible", typeof(Boolean), typeof(FillPanel), new UIPropertyMetadata(true));

        private const double DEFAULT_COLSED_CHILD_CONTENT_HEIGHT = 0d;
        /// <summary>
        /// False until the first measure has run; that first pass always splits the height evenly,
        /// whatever the children already hold.
        /// </summary>
        private Boolean childrenInitialized;
        /// <summary>
        /// Opened-child count from the previous measure; when it changes, the next measure
        /// redistributes evenly.
        /// </summary>
        private Int32 prevOpenedChildCount;
        /// <summary>
        /// Static, so shared by every FillPanel: holds the last element whose IsOpened value
        /// changed.
        /// </summary>
        private static UIElement openTriggerChild;

        private double _headerHeight;
        /// <summary>
        /// Height reserved above each visible child's content, whether it is opened or not. Setting
        /// it does not invalidate layout; the new value takes effect at the next measure.
        /// </summary>
        public double HeaderHeight
        {
            get{ return _headerHeight; }
            set{ _headerHeight = value; }
        }

        #region IsOpened attribute
        public static Boolean GetIsOpened(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(IsOpenedProperty);
        }

        public static void SetIsOpened(DependencyObject obj, Boolean value)
        {
            obj.SetValue(IsOpenedProperty, value);
        }

        private static void IsOpenedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            openTriggerChild = target as UIElement;
        }

        public static double GetContentDesizedHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ContentDesizedHeightProperty);
        }

        public static void SetContentDesizedHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ContentDesizedHeightProperty, value);
        }

        public static double GetMinOpenHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(MinOpenHeightProperty);
        }

        public static void SetMinOpenHeight(DependencyObject obj, double value)
        {
            obj.SetValue(MinOpenHeightProperty, value);
        }

        public static bool GetIsChildVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsChildVisibleProperty);
        }

        public static void SetIsChildVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsChildVisibleProperty, value);
        }

        /// <summary>
        /// Full slot height (header plus content) per visible child, written by MeasureOverride and
        /// read by ArrangeOverride.
        /// </summary>
        private Dictionary<UIElement, double> tempGivenHeightDic = new Dictionary<UIElement, double>();
        #endregion

        /// <summary>
        /// Reports the available width and the larger of the available height and the summed slot
        /// heights.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Int32 openedChildCount = 0;
            double undesizedChildHeight = 0d;
            double totalDesizedChildHeight = 0d;

            // Sets each child's Visibility from IsChildVisible and counts the opened children;
            // undesizedChildHeight ends up as one HeaderHeight per visible child.
            foreach (UIElement child in InternalChildren)
            {
                if ((bool)child.GetValue(IsChildVisibleProperty) == false)
                {
                    child.Visibility = Visibility.Collapsed;
                    continue;
                }
                child.Visibility = Visibility.Visible;
                undesizedChildHeight += _headerHeight;
                if ((Boolean)child.GetValue(IsOpenedProperty))
                {
                    openedChildCount++;
                }
            }

            if (!childrenInitialized)
            {
                // Even split of the space left after the headers, truncated to whole units. For
                // example, with 301 available, three visible opened children and a header of 20:
                // (301 - 60) / 3 = 80.33, so each gets 80. With no opened child the share is
                // computed but never used.
                double tempCSH = (availableSize.Height - undesizedChildHeight) / openedChildCount;
                int conertedTempCSH = (int)tempCSH;
                foreach (UIElement uiElement in InternalChildren)
                {
                    if ((bool)uiElement.GetValue(IsChildVisibleProperty) == false)
                    {
                        continue;
                    }
                    double childUsedHeight = 0;
                    if ((Boolean)uiElement.GetValue(IsOpenedProperty))
                    {
                        double tempGivenHeight = conertedTempCSH;
                        // The child whose position in InternalChildren equals openedChildCount - 1
                        // takes the remainder, so the slots add up to the available height: 301 -
                        // 60 - 2 * 80 = 81. The position counts all children, so this is the last
                        // opened child only when no closed or hidden child comes before it.
                        if (InternalChildren.IndexOf(uiElement) == openedChildCount - 1)
                        {
                            tempGivenHeight = availableSize.Height - undesizedChildHeight - (openedChildCount - 1) * conertedTempCSH;
                        }
                        uiElement.SetValue(ContentDesizedHeightProperty, tempGivenHeight);
                        childUsedHeight = _headerHeight + tempGivenHeight;
                    }
                    else
                    {
                        uiElement.SetValue(ContentDesizedHeightProperty, DEFAULT_COLSED_CHILD_CONTENT_HEIGHT);
                        childUsedHeight = _headerHeight;
                    }
                    // Add throws if the key is already present; this branch runs only once, before
                    // the dictionary has any entries.
                    tempGivenHeightDic.Add(uiElement, childUsedHeight);
                    totalDesizedChildHeight += childUsedHeight;
                    uiElement.Measure(new Size(Math.Max(0d, availableSize.Width), Math.Max(0d, childUsedHeight)));
                }
                childrenInitialized = true;
                prevOpenedChildCount = openedChildCount;
            }
            else
            {
                double openedContentSUM = 0;
                double sum = 0;
                foreach (UIElement uiElement in InternalChildren)
                {
                    if ((bool)uiElement.GetValue(IsChildVisibleProperty) == false)
                    {
                        continue;
                    }
                    sum += (double)uiElement.GetValue(ContentDesizedHeightProperty);

                    if ((Boolean)uiElement.GetValue(IsOpenedProperty))
                    {
                        openedContentSUM += (double)uiElement.GetValue(ContentDesizedHeightProperty);
                    }
                }
                // Stored heights are kept only if the opened count is unchanged and the headers
                // plus the stored opened content heights equal the available height exactly (plain
                // double equality). A resize or an open/close normally breaks this, and the
                // heights are then split evenly again.
                if (prevOpenedChildCount == openedChildCount &&
                    undesizedChildHeight + openedContentSUM == availableSize.Height)
                {
                    foreach (UIElement uiElement in InternalChildren)
                    {
                        if ((bool)uiElement.GetValue(IsChildVisibleProperty) == false)
                        {
                            continue;
                        }
                        double childUsedHeight = 0;
                        if ((Boolean)uiElement.GetValue(IsOpenedProperty))
                        {
                            // Uses whatever ContentDesizedHeight holds, so a value set on a child
                            // since the last pass is honoured as long as the total still matches.
                            childUsedHeight = _headerHeight + (double)uiElement.GetValue(ContentDesizedHeightProperty);
                        }
                        else
                        {
                            childUsedHeight = _headerHeight;
                        }
                        tempGivenHeightDic[uiElement] = childUsedHeight;
                        totalDesizedChildHeight += childUsedHeight;
                        uiElement.Measure(new Size(Math.Max(0d, availableSize.Width), Math.Max(0d, childUsedHeight)));
                    }
                }
                else
                {
                    // Same even split and remainder rule as the first pass, but it assigns through
                    // the dictionary indexer, so children seen for the first time are added rather
                    // than rejected.
                    double tempCSH = (availableSize.Height - undesizedChildHeight) / openedChildCount;
                    int conertedTempCSH = (int)tempCSH;
                    foreach (UIElement uiElement in InternalChildren)
                    {
                        if ((bool)uiElement.GetValue(IsChildVisibleProperty) == false)
                        {
                            continue;
                        }
                        double childUsedHeight = 0d;
                        if ((Boolean)uiElement.GetValue(IsOpenedProperty))
                        {
                            double tempGivenHeight = conertedTempCSH;
                            if (InternalChildren.IndexOf(uiElement) == openedChildCount - 1)
                            {
                                tempGivenHeight = availableSize.Height - undesizedChildHeight - (openedChildCount - 1) * conertedTempCSH;
                            }
                            uiElement.SetValue(ContentDesizedHeightProperty, tempGivenHeight);
                            childUsedHeight = _headerHeight + tempGivenHeight;
                        }
                        else
                        {
                            uiElement.SetValue(ContentDesizedHeightProperty, DEFAULT_COLSED_CHILD_CONTENT_HEIGHT);
                            childUsedHeight = _headerHeight;
                        }
                        tempGivenHeightDic[uiElement] = childUsedHeight;
                        totalDesizedChildHeight += childUsedHeight;
                        uiElement.Measure(new Size(Math.Max(0d, availableSize.Width), Math.Max(0d, childUsedHeight)));
                    }
                }
                prevOpenedChildCount = openedChildCount;
            }

            return new Size(availableSize.Width, Math.Max(availableSize.Height, totalDesizedChildHeight));
        }

        /// <summary>
        /// Stacks the visible children from the top, each at full width and at the slot height
        /// recorded during measure. A visible child with no dictionary entry makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double tempUsedHeight = 0;

            foreach (UIElement uiElement in InternalChildren)
            {
                if ((bool)uiElement.GetValue(IsChildVisibleProperty) == false)
                {
                    continue;
                }
                double uiElementGivenHeight = tempGivenHeightDic[uiElement];

                uiElement.Arrange(new Rect(0d, Math.Max(0d, tempUsedHeight), Math.Max(0d, finalSize.Width), Math.Max(0d, uiElementGivenHeight)));
                tempUsedHeight += uiElementGivenHeight;

            }
            return finalSize;
        }
    }
}
