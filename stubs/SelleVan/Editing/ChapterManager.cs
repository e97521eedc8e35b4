// Stand-in for the editing engine's ChapterManager: the movie's chapter marks in time order; adding, moving and removing them are undoable.

using System;
using System.Collections.ObjectModel;
using System.Linq;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class ChapterManager
    {
        private readonly ObservableCollection<Chapter> _items = new ObservableCollection<Chapter>();
        private readonly ReadOnlyObservableCollection<Chapter> _readOnlyItems;

        public ChapterManager()
        {
            _readOnlyItems = new ReadOnlyObservableCollection<Chapter>(_items);
        }

        public event ChapterRangeChangeHandler ChapterRangeChanged;

        public ReadOnlyObservableCollection<Chapter> ReadOnlyItems
        {
            get { return _readOnlyItems; }
        }

        public Chapter GetChapterAt(long position)
        {
            return _items.FirstOrDefault(c => c.Position == position);
        }

        /// <summary>
        /// Adds a chapter at the position, keeping time order; none is added where one already is.
        /// </summary>
        public Chapter Add(long position, string name)
        {
            if (GetChapterAt(position) != null)
            {
                return null;
            }
            Chapter chapter = new Chapter(position, name);
            Insert(chapter);
            History.Record(new DelegateUndoUnit(() => RemoveItem(chapter), () => Insert(chapter)));
            return chapter;
        }

        public void Remove(Chapter chapter)
        {
            if (chapter == null || !_items.Contains(chapter))
            {
                return;
            }
            RemoveItem(chapter);
            History.Record(new DelegateUndoUnit(() => Insert(chapter), () => RemoveItem(chapter)));
        }

        public void Clear()
        {
            foreach (Chapter chapter in _items.ToList())
            {
                Remove(chapter);
            }
        }

        /// <summary>
        /// After the frame rate changed, each chapter keeps its time: its frame is scaled by the
        /// ratio of the new rate to the old.
        /// </summary>
        public void UpdateMarkAndChapters(VMDFrameRate oldRate, VMDFrameRate newRate)
        {
            if (oldRate.DoubleValue <= 0 || newRate.DoubleValue <= 0)
            {
                return;
            }
            foreach (Chapter chapter in _items)
            {
                chapter.Position = (long)Math.Round(chapter.Position * newRate.DoubleValue / oldRate.DoubleValue);
            }
            OnChapterRangeChanged();
        }

        private void Insert(Chapter chapter)
        {
            int index = 0;
            while (index < _items.Count && _items[index].Position < chapter.Position)
            {
                index++;
            }
            _items.Insert(index, chapter);
            OnChapterRangeChanged();
        }

        private void RemoveItem(Chapter chapter)
        {
            _items.Remove(chapter);
            OnChapterRangeChanged();
        }

        private void OnChapterRangeChanged()
        {
            ChapterRangeChangeHandler handler = ChapterRangeChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
