// Stand-in for the Ellemex framework's shadow window: a borderless window kept behind its owner at the owner's place and size, hidden while it is minimised, closed with its owner.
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

        /// <summary>Shows the window behind the owner, follows its place, size and minimising and closes when it closes.</summary>
        public void Show(Window owner)
        {
            _owner = owner;
            _owner.LocationChanged += Owner_BoundsChanged;
            _owner.SizeChanged += Owner_BoundsChanged;
            _owner.StateChanged += Owner_StateChanged;
            _owner.Closed += Owner_Closed;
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
                _owner.StateChanged -= Owner_StateChanged;
                _owner.Closed -= Owner_Closed;
                _owner = null;
            }
            base.OnClosed(e);
        }

        private void Owner_BoundsChanged(object sender, EventArgs e)
        {
            FollowOwner();
        }

        private void Owner_StateChanged(object sender, EventArgs e)
        {
            if (_owner.WindowState == WindowState.Minimized)
            {
                Hide();
            }
            else
            {
                Show();
                CorrectZOrder();
            }
        }

        private void Owner_Closed(object sender, EventArgs e)
        {
            Close();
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
