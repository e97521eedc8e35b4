// Stand-in for the editing engine's read-only item lists: a read-only view of a model list whose changes anyone can follow (CollectionChanged is public).

using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SelleVan.Editing
{
    public class ReadOnlyObservableList<T> : ReadOnlyObservableCollection<T>
    {
        public ReadOnlyObservableList(ObservableCollection<T> list)
            : base(list)
        {
        }

        public new event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { ((INotifyCollectionChanged)this).CollectionChanged += value; }
            remove { ((INotifyCollectionChanged)this).CollectionChanged -= value; }
        }
    }
}
