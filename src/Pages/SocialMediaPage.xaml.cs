/*
 * Shows a community's social media links as tappable tiles and opens the tapped tile's link in the
 * browser. The constructor adds one Tile for each non-empty link in the CommunityInfo, then loads
 * the XAML and makes the page its own binding context. OnTileTapped reads the Tile back from the
 * tapped view's binding context.
 */
using System;
using System.Collections.ObjectModel;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using static OrbiterApp.Models.Switcher;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialMediaPage
    {
        public class Tile
        {
            public string Title { get; set; }
            public string Icon { get; set; }
            public string Url { get; set; }
            public Color BackgroundColor { get; set; }

            public string IconFullPath => "resource://OrbiterApp.Resources." + this.Icon + ".svg";
        }

        private ObservableCollection<Tile> tiles;
        public ObservableCollection<Tile> Tiles
        {
            get => tiles;
            set
            {
                tiles = value;
                // Only replacing the whole collection raises this notification; Add calls notify
                // through the ObservableCollection itself.
                this.OnPropertyChanged();
            }
        }

        private AccountService AccountService => ((App)Application.Current).AccountService;

        public SocialMediaPage(CommunityInfo communityInfo, Community community)
        {
            // Sets the backing field directly, so no property-changed event fires before the page
            // is initialized.
            this.tiles = new ObservableCollection<Tile>();

            // community is read without a null check, so it must not be null.
            this.Title = community.Name + " on Social Media";

            // The null-conditional lets a null communityInfo yield an empty page. A missing or
            // empty link makes no tile.
            if (!string.IsNullOrEmpty(communityInfo?.FacebookUrl))
                this.Tiles.Add(new Tile()
                {
                    Title = "Find us on Facebook",
                    Icon = "ico64-facebook",
                    Url = communityInfo.FacebookUrl,
                    BackgroundColor = Color.FromHex("1877f2"),
                });

            if (!string.IsNullOrEmpty(communityInfo?.InstagramUrl))
                this.Tiles.Add(new Tile()
                {
                    Title = "Follow us on Instagram",
                    Icon = "ico64-instagram",
                    Url = communityInfo.InstagramUrl,
                    BackgroundColor = Color.FromHex("c32aa3"),
                });

            if (!string.IsNullOrEmpty(communityInfo?.TwitterUrl))
                this.Tiles.Add(new Tile()
                {
                    Title = "Follow us on Twitter",
                    Icon = "ico64-twitter",
                    Url = communityInfo.TwitterUrl,
                    BackgroundColor = Color.FromHex("1da1f2"),
                });

            // This tile sets no BackgroundColor, so it keeps the Color default.
            if (!string.IsNullOrEmpty(communityInfo?.MerchandiseUrl))
                this.Tiles.Add(new Tile()
                {
                    Title = community.Name + " Merchandise",
                    Icon = "ico64-tshirt",
                    Url = communityInfo.MerchandiseUrl,
                });

            this.InitializeComponent();
            // Bindings on the page resolve against its own properties, such as Tiles.
            this.BindingContext = this;
        }

        async void OnTileTapped(object sender, EventArgs e)
        {
            // The sender's BindingContext must be a Tile; otherwise the cast yields null and
            // reading Url throws.
            await Browser.OpenAsync(((sender as BindableObject).BindingContext as Tile).Url);
        }
    }
}
