/*
 * A Xamarin.Forms page that geocodes typed text into places and hands the picked place back to the
 * caller. A search turns the query into locations, reverse-geocodes each into placemarks, and
 * shows the de-duplicated results as a new Items collection. Tapping a result passes it to the
 * callback and closes the page. The optional clear button passes null instead.
 */
using Acr.UserDialogs;
using OrbiterApp.Interfaces;
using OrbiterApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPicker : ContentPage
    {
        public ObservableCollection<CustomPlacemark> Items { get; set; } = new ObservableCollection<CustomPlacemark>();

        public string Placeholder => IsDetailedLocation ? "Address, city or postal code..." : "Enter a city or postal code...";
        public bool IsDetailedLocation;
        private Action<CustomPlacemark> Callback { get; set; }

		public LocationPicker(Action<CustomPlacemark> callback, bool detailedLocation = false, bool showClearButton = false,
			bool showNearbyList = true, bool requestCurrentLocation = true, bool closeOnPick = true, bool showCustom = true)
        {
            BindingContext = this;
			InitializeComponent();
		    this.Callback = callback;
		    IsDetailedLocation = detailedLocation;
		    // Placeholder is computed from a plain field, so the binding must be told to re-read
		    // it once the field is set.
		    OnPropertyChanged(nameof(Placeholder));
            if (!showClearButton)
            {
                // Without the clear button the caller can only receive a picked placemark.
                ToolbarItems.Remove(ClearButton);
            }
		}

	    protected override void OnAppearing()
        {
            base.OnAppearing();
            SearchBar1.Focus();
	    }

        private async void OnItemTap(object sender, EventArgs e)
        {
            // A sender that is not a Cell yields null, which the callback still receives.
            var p = (sender as Cell)?.BindingContext as CustomPlacemark;
            Callback?.Invoke(p);
            await Navigation.PopAsync();
        }

        private async void OnClearTap(object sender, EventArgs e)
        {
            Callback?.Invoke(null);
            await Navigation.PopAsync();
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
	        // Only an empty string clears the list. Null text leaves it, because null?.Length == 0
	        // is false.
	        if (e.NewTextValue?.Length == 0)
	        {
		        Items.Clear();
	        }
		}

	    private async void OnSearchButtonPressed(object sender, EventArgs e)
        {
            var sb = sender as SearchBar;
            await FetchResults(sb.Text);
        }

	    private void OnSearchUnfocused(object sender, FocusEventArgs e)
	    {
		    DependencyService.Get<IKeyboardProvider>().HideKeyboard();
	    }

        private async Task FetchResults(String query)
        {
            try
            {
                // Disposing the loading dialog at block exit hides it even when geocoding throws.
                using (UserDialogs.Instance.Loading("Searching..."))
                {
                    // If a query yields 8 locations, only the first 5 are reverse-geocoded, all in
                    // parallel. Placemarks without a locality are dropped, and of those sharing a
                    // PlaceName only the first is kept.
                    var result = (await Task.WhenAll((await Geocoding.GetLocationsAsync(query))
                        .Take(5).Select(location => Geocoding.GetPlacemarksAsync(location))))
                        .SelectMany(p => p)
                        .Where(p => p.Locality != null)
                        .Select(p => new CustomPlacemark(p, false))
                        .GroupBy(g => g.PlaceName)
                        .Select(g => g.First());
                    Items = new ObservableCollection<CustomPlacemark>(result);
                    // Items is replaced rather than refilled, so the bound list only refreshes
                    // through this notification.
                    OnPropertyChanged(nameof(Items));
                }
            }
	        catch (Exception ex)
	        {
		        // Errors whose message contains "(null)" are treated as no results and clear the
		        // list silently. Any other error is shown to the user.
		        if (ex.Message.Contains("(null)"))
		        {
			        Items.Clear();
		        }
		        else
		        {
			        await DisplayAlert("Oops...", ex.Message, "Dismiss");
		        }
	        }
        }
    }
}
