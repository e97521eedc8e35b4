/*
 * Keyframe view model used both in the rubber-banding view and in the normal keyframe view,
 * holding a separate UI element for each. KeyframeUI returns one of them based on the parent's
 * IsRubberBandingView. In rubber-banding mode, the magnet indicator is drawn as an adorner on the
 * enclosing "KeyFrameCanvas"; in the other mode, showing and hiding are left to the base class.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    public class RubberBandingPropertyViewModel : KeyFramePropertyViewModel
    {
        protected int _draggingDirection = 0;
        protected double _draggingVertical = 0;
        protected double _draggingHorizontal = 0;

        protected FrameworkElement _keyframeUI;
        protected FrameworkElement _rubberBandingUI;
        
        public RubberBandingPropertyViewModel(KeyFrame keyframe, EffectItemViewModel parent)
            : base(keyframe, parent)
        {
        }

        public double Value
        {
            get { return this.DataModel.Value; }
            set { this.DataModel.Value = value; }
        }

        public override FrameworkElement KeyframeUI
        {
            get
            {
                // Which element is returned depends on the view mode at the moment of reading, not
                // on which element was assigned last.
                if ((this.Parent as RubberBandingViewModel).IsRubberBandingView)
                    return _rubberBandingUI;
                else
                    return _keyframeUI;
            }
            set
            {
                // Assigning null clears both elements at once.
                if (value == null)
                {
                    _rubberBandingUI = null;
                    _keyframeUI = null;
                    return;
                }

                // The element's Name decides which slot it fills; any name other than
                // "RubberBandingKeyFrameThumb" is stored as the normal keyframe element.
                if (value.Name == "RubberBandingKeyFrameThumb")
                {
                    _rubberBandingUI = value;

                }
                else
                {
                    _keyframeUI = value;
                }
            }
        }

        public override void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            // -1 means there is no magnet position, so nothing is shown.
            if (magnetedPos == -1)
                return;

            RubberBandingViewModel rubberBanding = base.FindParent<RubberBandingViewModel>();
            // An indicator appears only when the magnet position is this keyframe's own position.
            // Without a rubber-banding ancestor, neither this code nor the base version runs.
            if (magnetedPos == this.TimelinePosition && rubberBanding != null)
            {
                if (rubberBanding.IsRubberBandingView)
                {
                    if (this.KeyframeUI != null)
                    {
                        FrameworkElement propertyCanvas = this.KeyframeUI.FindParentByName("KeyFrameCanvas");
                        if(propertyCanvas != null)
                        {
                            AdornerLayer layer = AdornerLayer.GetAdornerLayer(propertyCanvas);
                            if (layer != null)
                            {
                                // Any earlier arrow is removed first, so at most one magnet
                                // adorner from this keyframe is on the layer.
                                if (magnetAdorner != null)
                                {
                                    layer.Remove(magnetAdorner);
                                    magnetAdorner = null;
                                }

                                // The x position is relative to the parent effect's start. For
                                // example, a magnet at 5000 with the effect starting at 3000 gives
                                // an offset of 2000, turned into width by the timeline zoom; the
                                // arrow is placed 5 units above the keyframe's top.
                                long parentStartTime = FindParent<EffectItemViewModel>().StartTime;
                                double top = (double)KeyframeUI.GetValue(Canvas.TopProperty);
                                magnetAdorner = new MagnetDownArrowAdorner(propertyCanvas,
                                     TimeLineConstant.ConvertTimeToUIWidth(FindParent<TimelineViewModel>().Zoom, magnetedPos - parentStartTime),
                                     top - 5);
                                layer.Add(magnetAdorner);
                                IsShowMagnetIndicator = true;
                            }
                        }
                    }
                }
                else
                {
                    base.ShowMagnetIndicator(magnetedPos, action);
                }
            }
        }

        public override void HideMagnetIndicator(TimelineMagnetAction action)
        {
            RubberBandingViewModel rubberBanding = base.FindParent<RubberBandingViewModel>();
            // With no rubber-banding ancestor, nothing is hidden, not even through the base class.
            if (rubberBanding != null)
            {
                if (rubberBanding.IsRubberBandingView)
                {
                    if (this.KeyframeUI != null)
                    {
                        FrameworkElement propertyCanvas =  this.KeyframeUI.FindParentByName("KeyFrameCanvas");
                        if (propertyCanvas != null)
                        {
                            AdornerLayer layer = AdornerLayer.GetAdornerLayer(propertyCanvas);
                            // Removal happens only if an adorner from this keyframe exists, so
                            // repeated calls do nothing.
                            if (layer != null && magnetAdorner != null)
                            {
                                layer.Remove(magnetAdorner);
                                magnetAdorner = null;
                            }
                        }
                    }
                }
                else
                {
                    base.HideMagnetIndicator(action);
                }
            }
        }
    }
}
