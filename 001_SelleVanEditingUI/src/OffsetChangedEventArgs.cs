using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Carries how far the view scrolled along each axis; the values are stored as given and cannot
    /// change after construction.
    /// </summary>
    public class OffsetChangedEventArgs : EventArgs
    {
        private readonly double _horizontal;
        private readonly double _vertical;

        /// <summary>
        /// Creates new <see cref="OffsetChangedEventArgs"/>.
        /// </summary>
        /// <param name="horizontal">Horizontal offset.</param>
        /// <param name="vertical">Vertical offset.</param>
        internal OffsetChangedEventArgs(double horizontal, double vertical)
        {
            _horizontal = horizontal;
            _vertical   = vertical;
        }

        /// <summary>
        /// Gets the Horizontal offset.
        /// </summary>
        public double HorizontalChange
        {
            get { return _horizontal; }
        }

        /// <summary>
        /// Gets the Vertical offset.
        /// </summary>
        public double VerticalChange
        {
            get { return _vertical; }
        }
    }
}
