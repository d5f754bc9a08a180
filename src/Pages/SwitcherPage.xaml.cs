/*
 * Shows a community switcher whose model comes from the app's account service, alongside a list of
 * saved favorite credentials, with the page acting as its own binding source. Tapping a community
 * pushes a CommunityPage for it. Tapping a favorite asks the account service to navigate to that
 * community, with page-level and per-row loading flags blocking repeat taps. A long press offers
 * to remove the favorite from the service and from the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

using Humanizer;
using Refit;
using OrbiterApp.Controls;
using OrbiterApp.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitcherPage : SmartContentPage
    {
        public class CredentialsUI : Helpers.AccountService.Credentials
        {
            bool _isLoading;
            public bool IsLoading
            {
                get => _isLoading;
                set
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
            public string BannerIconResource =>
                "resource://OrbiterApp.Resources.banner-icon-" + CommunityName.ToLower() + "-72x72@3x.png";
            /// <summary>
            /// A dark gray at 0.2 per channel with 0.7 alpha, used as a translucent overlay.
            /// </summary>
            public Xamarin.Forms.Color TransparentDarkenMask => Color.FromRgba(0.2, 0.2, 0.2, 0.7);
        }

        Switcher _switcher;
        public Switcher Model
        {
            get => _switcher;
            set
            {
                _switcher = value;
                OnPropertyChanged(nameof(SwitcherPage.Model));
            }
        }

        ObservableCollection<CredentialsUI> _favorites = null;
        public ObservableCollection<CredentialsUI> Favorites
        {
            get => _favorites;
            set
            {
                _favorites = value;
                OnPropertyChanged(nameof(SwitcherPage.Favorites));
                // IsFavoritesVisible is computed from Favorites, so replacing the collection must
                // also announce it.
                OnPropertyChanged(nameof(IsFavoritesVisible));
            }
        }

        bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(SwitcherPage.IsLoading));
            }
        }

        /// <summary>
        /// False both when there is no collection yet and when it is empty.
        /// </summary>
        public bool IsFavoritesVisible => (Favorites == null ? false : Favorites.Any());

        /// <summary>
        /// Field initializers run before the constructor body, so the service is available when the
        /// constructor reads Switcher and Favorites.
        /// </summary>
        private Helpers.AccountService AccountService { get; set; } =
            (Application.Current as App).AccountService;

        public SwitcherPage()
        {
            // Set before InitializeComponent so XAML bindings resolve against this page's
            // properties.
            BindingContext = this;

            InitializeComponent();

            Model = AccountService.Switcher;
            // Each saved favorite is copied into a CredentialsUI, so every row gets its own
            // IsLoading flag.
            Favorites = new ObservableCollection<CredentialsUI>(AccountService.Favorites.Select(f => new CredentialsUI
            {
                CommunityName = f.CommunityName,
                UserName = f.UserName,
                Password = f.Password
            }));
        }

        bool hasAppeared = false;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The default theme is reapplied on every appearance, while notices are shown only on
            // the first.
            AccountService.UseDefaultTheme();

            if (!hasAppeared)
            {
                await AccountService.DisplayNotices("gardarex", false);
                hasAppeared = true;
            }
        }

        async void OnCommunityTap(object sender, EventArgs e)
        {
            var community = (e as TappedEventArgs).Parameter as Switcher.Community;

            await Navigation.PushAsync(new CommunityPage(community));
        }

        async void OnFavoriteTap(object sender, EventArgs e)
        {
            // While one favorite is loading, any further favorite tap is ignored; the flags are
            // reset only in the failure path.
            if (IsLoading)
                return;

            var cred = (sender as BindableObject).BindingContext as CredentialsUI;

            try
            {
                IsLoading = true;
                cred.IsLoading = true;

                await AccountService.NavigateToCommunity(cred.CommunityName);
            }
            catch (Exception ex)
            {
                // Only an unauthorized ApiException wrapped as the inner exception opens the login
                // page; every failure then shows the alert and clears both loading flags.
                if (ex.InnerException is ApiException inner &&
                   inner.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var community = AccountService.GetCommunity(cred.CommunityName);
                    await Navigation.PushAsync(new LoginPage(community));
                }
                await DisplayAlert("Oops...", ex.Message, "Dismiss");

                cred.IsLoading = false;
                IsLoading = false;
            }
        }

        bool _onFavoriteLongPressRunning = false;
        async void OnFavoriteLongPress(object sender, EventArgs e)
        {
            // Blocks a second removal prompt while one is already open or its removal is still
            // running.
            if (_onFavoriteLongPressRunning)
            {
                return;
            }
            _onFavoriteLongPressRunning = true;

            var cred = (sender as BindableObject).BindingContext as CredentialsUI;

            bool remove = await DisplayAlert(
                "Remove Favorite",
                $"Would you like to remove {cred.CommunityName} from My Communities? " +
                "The next time you sign in you will have to provide a username and password.",
                "Remove", "Cancel"
            );

            if (remove)
            {
                // Removes from the service first, then from the bound list; the explicit
                // notification is needed because removing an item does not change the Favorites
                // reference.
                await AccountService.RemoveFavorite(cred.CommunityName);
                Favorites.Remove(cred);
                OnPropertyChanged(nameof(SwitcherPage.IsFavoritesVisible));
            }

            _onFavoriteLongPressRunning = false;
        }
    }
}
