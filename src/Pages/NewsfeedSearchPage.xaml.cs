/*
 * Shows a search page whose list holds grouped string terms, and reports one chosen term, or null,
 * back to the caller through a callback. On construction it loads popular hashtags and popular
 * searches from the backend into Items. It reloads them whenever the search text is cleared.
 * Tapping a row or pressing search passes that text to the callback and pops the page. Leaving the
 * page any other way passes null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Models;

namespace OrbiterApp.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsfeedSearchPage : ContentPage {
        public ObservableCollection<Grouping<string, string>> Items { get; set; } = new ObservableCollection<Grouping<string, string>>();
        public string Placeholder => "Search";
        /// <summary>
        /// Set before each PopAsync so that OnDisappearing, which runs as the page is popped, does
        /// not call the callback a second time with null.
        /// </summary>
        bool callbackWasInvoked = false;
        CancellationTokenSource cts;
        private Action<string> Callback { get; set; }

        public NewsfeedSearchPage(Action<string> callback) {
            // Set before InitializeComponent so the XAML bindings to Items and Placeholder resolve
            // against this page.
            BindingContext = this;
            InitializeComponent();
            Callback = callback;
            OnPropertyChanged(nameof(Placeholder));
            FetchResults(null);
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            SearchBar1.Focus();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            if (!callbackWasInvoked)
                Callback?.Invoke(null);
        }

        private async void OnItemTap(object sender, EventArgs e) {
            // Each cell is bound to one string term, so the tapped cell's BindingContext is the
            // tag passed back.
            var tag = (sender as Cell).BindingContext as string;
            Callback?.Invoke(tag);
            callbackWasInvoked = true;
            await Navigation.PopAsync();
        }

        private void OnItemDisappearing(object sender, ItemVisibilityEventArgs e) {
            if (Device.RuntimePlatform == Device.Android) {
                return;
            }

            // Outside Android, scrolling the row at index 1 out of view while the search bar has
            // focus drops the focus, which also hides the keyboard through OnSearchUnfocused.
            if (e.ItemIndex == 1 && SearchBar1.IsFocused) {
                SearchBar1.Unfocus();
            }
        }

        private async void OnSearchTextChanged(object sender, TextChangedEventArgs e) {
            // Only clearing the search bar reloads the popular terms. A null NewTextValue gives a
            // null length, which does not equal 0, and typed text waits for the search button.
            if (e.NewTextValue?.Length == 0) {
                await FetchResults(null);
            }
        }

        private async void OnSearchButtonPressed(object sender, EventArgs e) {
            var searchBar = sender as SearchBar;
            Callback?.Invoke(searchBar.Text);
            callbackWasInvoked = true;
            await Navigation.PopAsync();
        }

        private void OnSearchFocused(object sender, FocusEventArgs e) {
            if (Application.Current.MainPage is BottomBarPage bp) {
                bp.HideBottomBarOnAndroid();
            }
        }

        private void OnSearchUnfocused(object sender, FocusEventArgs e) {
            DependencyService.Get<Interfaces.IKeyboardProvider>().HideKeyboard();
            if (Application.Current.MainPage is BottomBarPage bp) {
                bp.ShowBottomBarOnAndroid();
            }
        }

        private async Task FetchResults(string query) {
            if (string.IsNullOrEmpty(query)) {
                // Fetch searched terms
                try {
                    cts = new CancellationTokenSource();
                    var data = await Data.Retrieve<Dictionary<string, List<string>>>(api => api.GetSearchedTerms(cts.Token));
                    // Because the whole collection is replaced, the list updates only through the
                    // property-change notice below. If the response lacks either key, the indexer
                    // throws and the catch shows the message in an alert.
                    Items = new ObservableCollection<Grouping<string, string>>{
                        new Grouping<string, string>("Popular Hashtags ", data["popular-hashtags"]),
                        new Grouping<string, string>("Popular Searches", data["popular-searches"]),
                    };
                    OnPropertyChanged(nameof(Items));
                } catch (Exception e) {
                    await DisplayAlert("Oops...", e.Message, "Dismiss");
                }
            } else {
                // Search query
                try {
                    // Disposing the loading dialog at the end of the using block closes it, even
                    // if the block throws.
                    using (UserDialogs.Instance.Loading("Searching...")) {
                        Items = new ObservableCollection<Grouping<string, string>>{
                            new Grouping<string, string>("Recently Searched", new List<string>(new[]{"Item5", "Item6"})),
                        };
                        OnPropertyChanged(nameof(Items));
                    }
                } catch (Exception e) {
                    await DisplayAlert("Oops...", e.Message, "Dismiss");
                }
            }
        }
    }
}
