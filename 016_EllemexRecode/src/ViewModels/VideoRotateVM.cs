/*
 * Holds an editable rotation angle for a media item, kept within 0 to 359 degrees and changed in
 * steps of 90. Edits stay local until UpdateMediaItem writes them back, which also happens
 * automatically when ResetMediaItem switches to another item. OnModifyed notifies listeners of
 * each change.
 */
using System;
using System.Windows.Input;
using Ellemex.Recode.Helper;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.ViewModels
{
    public class VideoRotateVM : NotifyPropertyBase
    {
        private int _rotate;
        private IMediaItem _mediaItem;

        public event EventHandler OnModifyed = delegate { };

        public VideoRotateVM(IMediaItem mediaItem)
        {
            RotateCommand = new RelayCommand(o =>
            {
                // A parameter that prints as "1" adds 90 degrees; any other value, or null,
                // subtracts 90.
                Rotate = (o != null && o.ToString() == "1") ? Rotate + 90 : Rotate - 90;
            });
            ResetMediaItem(mediaItem);
        }

        public ICommand RotateCommand { get; set; }

        public int Rotate
        {
            get
            {
                return _rotate;
            }

            set
            {
                // Only one correction is applied: -90 becomes 270 and 360 becomes 0, so the result
                // lands in range only for inputs from -360 up to 719.
                if (value < 0)
                {
                    value += 360;
                }
                else if (value >= 360)
                {
                    value -= 360;
                }

                // The event and the notification fire only when the normalized angle actually
                // differs.
                if (_rotate != value)
                {
                    _rotate = value;
                    OnModifyed(this, EventArgs.Empty);
                    ReportPropertyChanged("Rotate");
                }
            }
        }

        public void ResetMediaItem(IMediaItem mediaItem)
        {
            if (_mediaItem == mediaItem)
            {
                return;
            }

            // The pending angle is saved to the outgoing item before the switch; passing the same
            // item again does nothing.
            UpdateMediaItem();
            _mediaItem = mediaItem;
            // A null item starts at 0 degrees.
            Rotate = (_mediaItem != null) ? _mediaItem.Rotate : 0;
        }

        public void UpdateMediaItem()
        {
            if (_mediaItem != null)
            {
                _mediaItem.Rotate = _rotate;
            }
        }

        public void RevertToOriginal()
        {
            // Raised unconditionally, so listeners hear it even when the angle is already 0; for a
            // non-zero angle the setter then raises it a second time.
            OnModifyed(this, EventArgs.Empty);
            Rotate = 0;
        }
    }
}
