/*
 * Extends ObservableCollection so that a change to any property of an item is also raised as a
 * collection change. Each item's PropertyChanged is subscribed when the item enters the collection
 * and unsubscribed when it leaves, and every such event is forwarded as a Reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ShoppingCartService
{
    public class ObservableCollectionItemNotify<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ObservableCollectionItemNotify() : base()
        {
            CollectionChanged += items_CollectionChanged;
        }

        public ObservableCollectionItemNotify(IEnumerable<T> collection)
            : base(collection)
        {
            CollectionChanged += items_CollectionChanged;
            // The base constructor fills the collection without raising CollectionChanged, so the
            // initial items have to be subscribed here directly.
            foreach (T item in collection)
            {
                item.PropertyChanged += item_PropertyChanged;
            }
        }

        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.OldItems != null)
                    foreach (object item in e.OldItems)
                        ((INotifyPropertyChanged)item).PropertyChanged -= item_PropertyChanged;
                if (e.NewItems != null)
                    foreach (object item in e.NewItems)
                        ((INotifyPropertyChanged)item).PropertyChanged += item_PropertyChanged;
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Reset tells listeners to re-read the whole collection, since no single changed
            // position is reported.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
