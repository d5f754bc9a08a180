using System;
using DLToolkit.Forms.Controls.Helpers.FlowListView;
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using System.Collections.Specialized;

namespace OrbiterApp.Controls
{
    // I am using this to fix the crash when the collection is destructed but we are still trying to update it
    [Preserve(AllMembers = true)]
    public class SmartFlowObservableCollection<T> : FlowObservableCollection<T>
    {
        bool _disableOnCollectionChanged = false;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_disableOnCollectionChanged)
            {
                try { 
                    base.OnCollectionChanged(e);
                }
                catch (NullReferenceException)
                {
                    // Note this is called when the app is destructing, so can be ignored
                }
            }
        }

        // Faster to add using insert
        public virtual void InsertRange(int index, IEnumerable<T> items)
        {
            // Writing to Items directly skips per-item notifications; one Add event covering all
            // items at their index is raised afterwards.
            _disableOnCollectionChanged = true; // don't need event change now
            int insertIndex = index;
            var inserted = new List<T>(items);
            foreach (var item in inserted)
            {
                Items.Insert(insertIndex, item);
                insertIndex++;
            }
            _disableOnCollectionChanged = false;
            // Now fire the event
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, inserted, index));
        }

        public SmartFlowObservableCollection() : base()
        {
        }

        public SmartFlowObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }
}
