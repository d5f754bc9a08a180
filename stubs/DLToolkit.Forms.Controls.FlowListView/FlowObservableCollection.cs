// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: an ObservableCollection that adds or replaces many items with one notification, and the package's Preserve attribute.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DLToolkit.Forms.Controls
{
	public class FlowObservableCollection<T> : ObservableCollection<T>
	{
		public FlowObservableCollection()
		{
		}

		public FlowObservableCollection(IEnumerable<T> items) : base(items)
		{
		}

		public virtual void AddRange(IEnumerable<T> items)
		{
			CheckReentrancy();
			var start = Count;
			var added = new List<T>(items);
			foreach (var item in added)
				Items.Add(item);
			NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
		}

		public virtual void Repopulate(IEnumerable<T> items)
		{
			CheckReentrancy();
			var newItems = new List<T>(items);
			Items.Clear();
			foreach (var item in newItems)
				Items.Add(item);
			NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		protected void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(e);
		}
	}
}

namespace DLToolkit.Forms.Controls.Helpers.FlowListView
{
	public sealed class PreserveAttribute : System.Attribute
	{
		public bool AllMembers;
	}
}
