/*
 * An observable collection tagged with a Key, for grouped lists. The constructor adds directly to
 * Items, so the initial load raises no CollectionChanged events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OrbiterApp.Models
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }

        public Grouping()
        {
        }

        public K Key { get; private set; }
    }
}
