// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: a ListView that shows FlowItemsSource in rows of FlowColumnCount columns and loads more when its loading row appears.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DLToolkit.Forms.Controls
{
	// ItemsSource holds one row per FlowColumnCount items (a List<object>), then a loading row while
	// FlowIsLoadingInfiniteEnabled and fewer than FlowTotalRecords items are shown; an empty source
	// shows one row from FlowEmptyTemplate instead of item rows. An item whose FlowColumnTemplate is
	// an empty <DataTemplate /> is shown with FlowEmptyTemplate (the app's lists of one column do so).
	public class FlowListView : ListView
	{
		public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null, propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
		public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(nameof(FlowColumnCount), typeof(int?), typeof(FlowListView), null, propertyChanged: Reload);
		public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: Reload);
		public static readonly BindableProperty FlowEmptyTemplateProperty = BindableProperty.Create(nameof(FlowEmptyTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: Reload);
		public static readonly BindableProperty FlowLoadingTemplateProperty = BindableProperty.Create(nameof(FlowLoadingTemplate), typeof(DataTemplate), typeof(FlowListView), null, propertyChanged: Reload);
		public static readonly BindableProperty FlowIsLoadingInfiniteEnabledProperty = BindableProperty.Create(nameof(FlowIsLoadingInfiniteEnabled), typeof(bool), typeof(FlowListView), false, propertyChanged: Reload);
		public static readonly BindableProperty FlowIsLoadingInfiniteProperty = BindableProperty.Create(nameof(FlowIsLoadingInfinite), typeof(bool), typeof(FlowListView), false, BindingMode.TwoWay);
		public static readonly BindableProperty FlowLoadingCommandProperty = BindableProperty.Create(nameof(FlowLoadingCommand), typeof(ICommand), typeof(FlowListView), null);
		public static readonly BindableProperty FlowTotalRecordsProperty = BindableProperty.Create(nameof(FlowTotalRecords), typeof(int), typeof(FlowListView), 0, propertyChanged: Reload);

		public static void Init()
		{
		}

		public FlowListView() : this(ListViewCachingStrategy.RecycleElement)
		{
		}

		public FlowListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
		{
			ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
			ItemAppearing += OnItemAppearing;
		}

		public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }
		public int? FlowColumnCount { get => (int?)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }
		public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }
		public DataTemplate FlowEmptyTemplate { get => (DataTemplate)GetValue(FlowEmptyTemplateProperty); set => SetValue(FlowEmptyTemplateProperty, value); }
		public DataTemplate FlowLoadingTemplate { get => (DataTemplate)GetValue(FlowLoadingTemplateProperty); set => SetValue(FlowLoadingTemplateProperty, value); }
		public bool FlowIsLoadingInfiniteEnabled { get => (bool)GetValue(FlowIsLoadingInfiniteEnabledProperty); set => SetValue(FlowIsLoadingInfiniteEnabledProperty, value); }
		public bool FlowIsLoadingInfinite { get => (bool)GetValue(FlowIsLoadingInfiniteProperty); set => SetValue(FlowIsLoadingInfiniteProperty, value); }
		public ICommand FlowLoadingCommand { get => (ICommand)GetValue(FlowLoadingCommandProperty); set => SetValue(FlowLoadingCommandProperty, value); }
		public int FlowTotalRecords { get => (int)GetValue(FlowTotalRecordsProperty); set => SetValue(FlowTotalRecordsProperty, value); }

		public void ForceReload(bool updateOnly = false)
		{
			if (FlowItemsSource == null || FlowColumnTemplate == null)
			{
				ItemsSource = null;
				return;
			}
			var items = FlowItemsSource.Cast<object>().ToList();
			var rows = new List<object>();
			if (items.Count == 0 && FlowEmptyTemplate != null && HasContent(FlowColumnTemplate))
				rows.Add(new FlowEmptyRow());
			rows.AddRange(items.Chunk(FlowColumnCount ?? 1).Select(r => new List<object>(r)));
			if (FlowIsLoadingInfiniteEnabled && items.Count < FlowTotalRecords)
				rows.Add(new FlowLoadingRow());
			ItemsSource = rows;
		}

		public void FlowScrollTo(object item, ScrollToPosition position, bool animated)
		{
			ScrollTo(RowOf(item), position, animated);
		}

		// Driver member: a tap on the item, as the phone reports a tap on its row. The item's cell
		// (when its template is a ViewCell) gets Tapped, and ItemTapped carries the item itself.
		public void SendItemTapped(object item)
		{
			var row = RowOf(item);
			var index = ItemsSource.Cast<object>().ToList().IndexOf(row);
			var cell = ((FlowRowCell)TemplatedItems[index]).CellOf(item) ?? new ViewCell { BindingContext = item };
			NotifyRowTapped(index, cell);
		}

		object RowOf(object item) => ItemsSource?.Cast<object>().FirstOrDefault(r => r is List<object> l && l.Contains(item));

		static void Reload(BindableObject bindable, object oldValue, object newValue) => ((FlowListView)bindable).ForceReload();

		static bool HasContent(DataTemplate template) => template is DataTemplateSelector || ((IDataTemplate)template).LoadTemplate != null;

		void OnFlowItemsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
		{
			if (oldSource != null) oldSource.CollectionChanged -= OnFlowItemsCollectionChanged;
			if (newSource != null) newSource.CollectionChanged += OnFlowItemsCollectionChanged;
			ForceReload();
		}

		void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ForceReload(true);

		void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			if (!(e.Item is FlowLoadingRow) || FlowIsLoadingInfinite || IsRefreshing || FlowLoadingCommand?.CanExecute(null) != true)
				return;
			FlowIsLoadingInfinite = true;
			FlowLoadingCommand.Execute(null);
		}

		DataTemplate ColumnTemplate(object item)
		{
			var template = FlowColumnTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : FlowColumnTemplate;
			return HasContent(template) ? template : FlowEmptyTemplate;
		}

		// The view of one row: a Grid with a column per item, each built from its template with the
		// item as BindingContext; a template whose root is a ViewCell gives that cell's View.
		internal View CreateRowView(object row, List<KeyValuePair<object, Cell>> cells)
		{
			var grid = new Grid { Padding = 0, RowSpacing = 0, ColumnSpacing = 0 };
			if (row is List<object> items)
			{
				for (var i = 0; i < (FlowColumnCount ?? 1); i++)
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				for (var i = 0; i < items.Count; i++)
					AddColumn(grid, i, ColumnTemplate(items[i]), items[i], cells);
			}
			else
				AddColumn(grid, 0, row is FlowLoadingRow ? FlowLoadingTemplate : FlowEmptyTemplate, row, cells);
			return grid;
		}

		void AddColumn(Grid grid, int column, DataTemplate template, object context, List<KeyValuePair<object, Cell>> cells)
		{
			if (template == null)
				return;
			var content = template.CreateContent();
			var cell = content as ViewCell;
			var view = cell?.View ?? (View)content;
			if (cell != null)
			{
				cell.BindingContext = context;
				cells.Add(new KeyValuePair<object, Cell>(context, cell));
			}
			view.BindingContext = context;
			Grid.SetColumn(view, column);
			grid.Children.Add(view);
		}

		sealed class FlowLoadingRow
		{
		}

		sealed class FlowEmptyRow
		{
		}

		sealed class FlowRowCell : ViewCell
		{
			readonly FlowListView list;
			readonly List<KeyValuePair<object, Cell>> cells = new List<KeyValuePair<object, Cell>>();

			public FlowRowCell(FlowListView list)
			{
				this.list = list;
			}

			public Cell CellOf(object item) => cells.FirstOrDefault(c => Equals(c.Key, item)).Value;

			protected override void OnBindingContextChanged()
			{
				base.OnBindingContextChanged();
				cells.Clear();
				View = BindingContext == null ? null : list.CreateRowView(BindingContext, cells);
			}
		}
	}
}
