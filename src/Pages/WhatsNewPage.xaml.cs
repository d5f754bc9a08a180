/*
 * Shows a modal page of release notes for the running platform, split into current and earlier
 * entries, plus the app version. The constructor filters the shared account service's WhatsNew
 * list and binds the page to itself. It also hides the status bar, which OnDisappearing shows
 * again.
 */
using OrbiterApp.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewPage : ContentPage
    {
        private AccountService AccountService { get; set; } = (Application.Current as App).AccountService;
        public List<Models.Switcher.WhatsNewItem> CurrentItems { get; set; }
        public List<Models.Switcher.WhatsNewItem> PreviousItems { get; set; }
        public bool HasPreviousItems => PreviousItems.Any();

        public string Version => $"Version {Xamarin.Essentials.AppInfo.VersionString}";

        public WhatsNewPage()
        {
            // An item counts only if its Platform is "All" or equals Device.RuntimePlatform, so an
            // "iOS" item is dropped on Android.
            CurrentItems = AccountService.Switcher.WhatsNew
                .Where(i => i.IsCurrent && (i.Platform == "All" || i.Platform == Device.RuntimePlatform))
                .ToList();
            PreviousItems = AccountService.Switcher.WhatsNew
                .Where(i => !i.IsCurrent && (i.Platform == "All" || i.Platform == Device.RuntimePlatform))
                .ToList();
            InitializeComponent();
            // Both lists are filled before binding because these properties raise no change
            // notifications.
            BindingContext = this;
            DependencyService.Get<Interfaces.IThemingProvider>().HideStatusBar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the HideStatusBar call made in the constructor.
            DependencyService.Get<Interfaces.IThemingProvider>().ShowStatusBar();
        }

        void OnCloseTap(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
