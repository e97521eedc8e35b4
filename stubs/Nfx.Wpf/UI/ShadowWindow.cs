// Stand-in for the Ellemex framework's shadow window: a borderless window kept behind its owner at the owner's place and size.
using System;
using System.Windows;

namespace Ellemex.Framework.Wpf.UI
{
    public class ShadowWindow : Window
    {
        private Window _owner;

        public ShadowWindow()
        {
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ShowActivated = false;
        }

        /// <summary>Shows the window behind the owner and follows its place and size.</summary>
        public void Show(Window owner)
        {
            _owner = owner;
            _owner.LocationChanged += Owner_BoundsChanged;
            _owner.SizeChanged += Owner_BoundsChanged;
            FollowOwner();
            Show();
            CorrectZOrder();
        }

        /// <summary>Puts the owner back in front of this window.</summary>
        public void CorrectZOrder()
        {
            if (_owner != null && _owner.IsVisible)
            {
                _owner.Activate();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_owner != null)
            {
                _owner.LocationChanged -= Owner_BoundsChanged;
                _owner.SizeChanged -= Owner_BoundsChanged;
                _owner = null;
            }
            base.OnClosed(e);
        }

        private void Owner_BoundsChanged(object sender, EventArgs e)
        {
            FollowOwner();
        }

        private void FollowOwner()
        {
            Left = _owner.Left;
            Top = _owner.Top;
            Width = _owner.ActualWidth > 0 ? _owner.ActualWidth : _owner.Width;
            Height = _owner.ActualHeight > 0 ? _owner.ActualHeight : _owner.Height;
        }
    }
}
