/*
 * Draws an audio waveform as one vertical line per WaveRange entry around half the element's
 * height, with optional trim colouring. WavePoints is assigned from outside and drawn in OnRender;
 * PreTrimStart and PreTrimEnd set the trim range, and while TrimEnd is nonzero, points strictly
 * inside it use one pen and the rest another.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    class SubWaveFormBoard : FrameworkElement
    {
        /// <summary>
        /// Plain aliases for the private trim fields; a TrimEnd of 0 turns trim colouring off.
        /// </summary>
        public long PreTrimStart { get { return TrimStart; } set { TrimStart = value; } }
        public long PreTrimEnd { get { return TrimEnd; } set { TrimEnd = value; } }

        /// <summary>
        /// True once a list with about one entry per pixel of width is assigned; only assigning
        /// null resets it.
        /// </summary>
        bool _isDataIntact = false;
        public bool IsDataIntact
        {
            get { return _isDataIntact; }
        }
        List<WaveRange> _wavePoints;
        public List<WaveRange> WavePoints
        {
            get { return _wavePoints; }
            set 
            { 
                _wavePoints = value;
                if (WavePoints != null)
                {
                    // Within one entry counts as matching: at width 300, lists of 299 to 301
                    // entries do.
                    if (Math.Abs(WavePoints.Count - (int)this.ActualWidth) <= 1)
                        _isDataIntact = true;
                }
                else
                    _isDataIntact = false;
            }
        }

        public void ClearWavePoints()
        {
            _wavePoints = null;
        }

        long TrimStart = 0;
        long TrimEnd = 0;

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (WavePoints == null)
                return;

            GuidelineSet guidelines = this.SnapsToDevicePixels ? new GuidelineSet() : null;

            //Draw Waveform            
            double mediaHeight = ActualHeight / 2.0d;

            Pen pen;
            if (EditingSolution.Configuration.Editing.IsDarkMode)
            {
                pen = new Pen(new SolidColorBrush(Color.FromRgb(3, 124, 207)), 1.0);
            }
            else
            {
                pen = new Pen(new SolidColorBrush(Color.FromRgb(123, 166, 190)), 1.0);
            }
           
            Pen redPen = new Pen(new SolidColorBrush(Color.FromRgb(123, 166, 190)), 1.0);
            Pen greyPen = new Pen(new SolidColorBrush(Color.FromRgb(61, 115, 143)), 1.0);
            pen.Freeze();
            double halfPenWidth = pen.Thickness / 2.0;
            if (this.SnapsToDevicePixels)
            {
                for (int i = 0; i < WavePoints.Count; i++)
                {
                    // Guidelines at each column's centre (i + 0.5 with a 1-pixel pen) keep the
                    // lines on whole device pixels.
                    guidelines.GuidelinesX.Add(i * pen.Thickness + halfPenWidth);
                }
            }

            if (this.SnapsToDevicePixels)
            {
                dc.PushGuidelineSet(guidelines);
            }

            // Full scale short.MaxValue reaches the edge: at height 100 the centre is 50 and a
            // MaxValue of 16384 gives y = (int)(50 - 25.0008) = 24.
            double _mediaScale = mediaHeight / (float)short.MaxValue;
            for (int i = 0; i < WavePoints.Count; i++)
            {
                // MaxValue's magnitude is drawn above the centre and MinValue's below.
                int minVol = (int)(mediaHeight - (_mediaScale * Math.Abs((double)WavePoints[i].MaxValue)));
                int maxVol = (int)(mediaHeight + (_mediaScale * Math.Abs((double)WavePoints[i].MinValue)));
                Pen currentTypePen = pen;
                if (TrimEnd != 0)
                {//Calc color indexer
                    // Both ends are excluded, so points at TrimStart and TrimEnd use the outer
                    // pen.
                    if (i> TrimStart && i< TrimEnd)
                    {
                        currentTypePen = greyPen;
                    }
                    else
                    {
                        currentTypePen = redPen;
                    }
                }
                // x advances by the pen thickness, one pixel per point.
                dc.DrawLine(currentTypePen, new System.Windows.Point(i * pen.Thickness, (double)maxVol), new System.Windows.Point(i * pen.Thickness, (double)minVol));
            }
            if (this.SnapsToDevicePixels)
            {
                dc.Pop();
            }
        }
    }
}
