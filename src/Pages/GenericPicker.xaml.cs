/*
 * Lets the user pick one or more entries from an int-to-string dictionary, each shown as a
 * PickerItem whose IsSelected flag the UI binds to. The constructor fills Items, marking
 * preselected keys, and only then sets IsFinishedLoading. The toggle and tap handlers clear other
 * selections in single-select mode and set ChangeRecorded. When the page is popped, the selected
 * keys and that change flag are passed to the callback.
 */
using OrbiterApp.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericPicker : SmartContentPage
    {
        public class PickerItem : Models.BasePropertyNotify
        {
            public int Key { get; set; }
            public string Value { get; set; }

            private bool _isSelected = false;
            public bool IsSelected
            {
                get { return _isSelected; }
                // Raising the notification lets a bound cell update when a handler clears its
                // selection in code.
                set { _isSelected = value; OnPropertyChanged("IsSelected"); }
            }
        }

        public bool IsSingleSelect { get; set; }

        private ObservableCollection<PickerItem> _items;
        public ObservableCollection<PickerItem> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); }
        }

        private bool ChangeRecorded = false;
        private bool IsFinishedLoading = false;
        private Action<List<int>, bool> Callback { get; set; }

        public GenericPicker(Dictionary<int, string> dict, List<int> selectedKeys, bool isSingleSelect = false, string title = null, Action<List<int>, bool> callback = null)
        {
            // Set before InitializeComponent so XAML bindings resolve against this page's own
            // properties.
            BindingContext = this;
            InitializeComponent();

            IsSingleSelect = isSingleSelect;
            Title = title;

            Items = new ObservableCollection<PickerItem>();
            foreach(var di in dict)
            {
                // A null selectedKeys leaves every item unselected; with dict {1:"A",2:"B"} and
                // selectedKeys [2], only B starts selected.
                Items.Add(new PickerItem { Key = di.Key, Value = di.Value, IsSelected = selectedKeys?.Contains(di.Key) ?? false});
            }

            Callback = callback;
            // Until this flag is set, OnItemChanged ORs in false, so toggles raised while the list
            // is built don't count as changes.
            IsFinishedLoading = true;
        }

        public override void OnPoppedFromNavigation(object sender, EventArgs e)
        {
            base.OnPoppedFromNavigation(sender, e);

            var selectedKeys = Items.Where(i => i.IsSelected).Select(i => i.Key).ToList();

            // The keys are sent even if nothing changed; the second argument tells the caller
            // whether the user changed anything.
            Callback?.Invoke(selectedKeys, ChangeRecorded);
        }

        private void OnItemChanged(object sender, ToggledEventArgs e)
        {
            var cell = sender as SmartCell;
            var key = (int)cell.CommandParameter;

            // Only switching an item on clears the others; switching one off leaves the rest as
            // they are.
            if (IsSingleSelect && e.Value)
            {
                foreach(var i in Items.Where(item => item.IsSelected && item.Key != key))
                {
                    i.IsSelected = false;
                }
            }

            ChangeRecorded |= IsFinishedLoading;
        }

        private void OnItemTapped(object sender, EventArgs e)
        {
            var cell = sender as SmartCell;
            var key = (int)cell.CommandParameter;

            // Taps on cells without a check accessory are ignored.
            if (cell.Accessory != AccessoryStyle.Check)
                return;

            if (IsSingleSelect)
            {
                foreach (var i in Items.Where(item => item.IsSelected && item.Key != key))
                {
                    i.IsSelected = false;
                }
            }

            var item = Items.FirstOrDefault(i => i.Key == key);
            // Because other items are cleared first, tapping the selected item in single-select
            // mode leaves nothing selected.
            item.IsSelected = !item.IsSelected;

            ChangeRecorded = true;
        }
    }
}
