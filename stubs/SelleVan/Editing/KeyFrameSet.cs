// Stand-in for the editing engine's KeyFrameSet: the key frames of an effect in position order, between a sticky key frame at
// the effect's start and one at its end; a key frame moved onto another one is disabled until it is moved away or removed; adding, removing and moving key frames is recorded in the open undo step.

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class KeyFrameSet : INotifyPropertyChanged
    {
        private readonly ObservableCollection<KeyFrame> _keyFrames = new ObservableCollection<KeyFrame>();
        private readonly KeyFrame _beginSticky;
        private readonly KeyFrame _endSticky;

        public KeyFrameSet()
        {
            _beginSticky = new KeyFrame(0) { IsSticky = true };
            _endSticky = new KeyFrame(0) { IsSticky = true };
            _keyFrames.Add(_beginSticky);
            _keyFrames.Add(_endSticky);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<KeyFrame> KeyFrames
        {
            get { return _keyFrames; }
        }

        public KeyFrame BeginStickyKeyFrame
        {
            get { return _beginSticky; }
        }

        public KeyFrame EndStickyKeyFrame
        {
            get { return _endSticky; }
        }

        public long StartPosition
        {
            get { return _beginSticky.Position; }
        }

        /// <summary>
        /// The end of the effect; key frames past a shortened end are disabled.
        /// </summary>
        public long EndPosition
        {
            get { return _endSticky.Position; }
            set
            {
                _endSticky.Position = Math.Max(StartPosition, value);
                foreach (KeyFrame keyFrame in _keyFrames)
                {
                    if (!keyFrame.IsSticky && keyFrame.Position >= _endSticky.Position)
                    {
                        keyFrame.IsEnable = false;
                    }
                }
                OnPropertyChanged("EndPosition");
            }
        }

        public KeyFrame Find(long position)
        {
            return _keyFrames.FirstOrDefault(keyFrame => keyFrame.Position == position && keyFrame.IsEnable);
        }

        /// <summary>
        /// Adds a key frame inside the effect; at a position that already has one, that one is returned.
        /// </summary>
        public KeyFrame Add(KeyFrame keyFrame)
        {
            KeyFrame existing = Find(keyFrame.Position);
            if (existing != null)
            {
                return existing;
            }
            if (keyFrame.Position <= StartPosition || keyFrame.Position >= EndPosition)
            {
                return null;
            }
            _keyFrames.Insert(IndexFor(keyFrame.Position), keyFrame);
            History.Record(new DelegateUndoUnit(() => Remove(keyFrame), () => Add(keyFrame)));
            OnPropertyChanged("KeyFrames");
            return keyFrame;
        }

        /// <summary>
        /// The sticky key frames at the start and end stay.
        /// </summary>
        public bool Remove(KeyFrame keyFrame)
        {
            if (keyFrame == null || keyFrame.IsSticky || !_keyFrames.Remove(keyFrame))
            {
                return false;
            }
            History.Record(new DelegateUndoUnit(() => Add(keyFrame), () => Remove(keyFrame)));
            OnPropertyChanged("KeyFrames");
            return true;
        }

        /// <summary>
        /// Moves a key frame within the effect (sticky ones do not move); a key frame it lands on is
        /// disabled, the others are enabled again where nothing overlaps them any more.
        /// </summary>
        public void ChangeKeyFramePosition(KeyFrame keyFrame, long position)
        {
            if (keyFrame == null || keyFrame.IsSticky || !_keyFrames.Contains(keyFrame))
            {
                return;
            }
            long newPosition = Math.Min(Math.Max(position, StartPosition + 1), EndPosition - 1);
            long oldPosition = keyFrame.Position;
            History.Record(new DelegateUndoUnit(() => ChangeKeyFramePosition(keyFrame, oldPosition), () => ChangeKeyFramePosition(keyFrame, newPosition)));
            _keyFrames.Remove(keyFrame);
            keyFrame.Position = newPosition;
            keyFrame.IsEnable = true;
            _keyFrames.Insert(IndexFor(newPosition), keyFrame);
            foreach (KeyFrame other in _keyFrames)
            {
                if (other != keyFrame && !other.IsSticky && other.Position == newPosition)
                {
                    other.IsEnable = false;
                }
            }
            MakePossibleKeyFrameEnable();
            OnPropertyChanged("KeyFrames");
        }

        /// <summary>
        /// Enables every disabled key frame inside the effect that no enabled key frame overlaps.
        /// </summary>
        public void MakePossibleKeyFrameEnable()
        {
            foreach (KeyFrame keyFrame in _keyFrames)
            {
                if (!keyFrame.IsEnable && keyFrame.Position > StartPosition && keyFrame.Position < EndPosition
                    && !_keyFrames.Any(other => other != keyFrame && other.IsEnable && other.Position == keyFrame.Position))
                {
                    keyFrame.IsEnable = true;
                }
            }
        }

        /// <summary>
        /// Drops the key frames left disabled inside the effect.
        /// </summary>
        public void RemoveDisableInsideRange()
        {
            foreach (KeyFrame keyFrame in _keyFrames.Where(k => !k.IsSticky && !k.IsEnable && k.Position >= StartPosition && k.Position <= EndPosition).ToList())
            {
                int index = _keyFrames.IndexOf(keyFrame);
                _keyFrames.Remove(keyFrame);
                KeyFrame removed = keyFrame;
                History.Record(new DelegateUndoUnit(() => _keyFrames.Insert(index, removed), () => _keyFrames.Remove(removed)));
            }
            OnPropertyChanged("KeyFrames");
        }

        private int IndexFor(long position)
        {
            int index = 0;
            while (index < _keyFrames.Count && (_keyFrames[index].Position < position || _keyFrames[index] == _beginSticky))
            {
                if (_keyFrames[index] == _endSticky)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
