using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace OrbiterApp.Controls
{
    /// <summary>
    /// Navigation page that must have a root, and tells SmartContentPage pages when they are
    /// popped.
    /// </summary>
    public class SmartNavigationPage : NavigationPage
    {
        public event EventHandler ResetViewState;

        public SmartNavigationPage()
        {
            // Always throws, so every instance must be created with a root page.
            throw new ArgumentNullException("Page", "Calling the parameterless constructor is invalid.");
        }

        public SmartNavigationPage(Page root) : base(root) {

            // Make the line between the page and the navigationbar go away
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetHideNavigationBarSeparator(On<iOS>(), true);

            SetDynamicResource(BarBackgroundColorProperty, "ColorPrimary");
            SetDynamicResource(BarTextColorProperty, "ColorOverPrimary");

            Popped += (sender, e) =>
            {
                if (e.Page is SmartContentPage smartpage) {
                    smartpage.OnPoppedFromNavigation(sender, e);
                }
            };
            PoppedToRoot += (sender, e) =>
            {
                // Every page popped during PoppedToRoot is notified, not just the top one.
                foreach (var page in (e as PoppedToRootEventArgs).PoppedPages)
                {
                    if (page is SmartContentPage smartpage)
                    {
                        smartpage.OnPoppedFromNavigation(sender, e);
                    }
                }
            };
        }

        /// <summary>
        /// On the root page the reset goes to that page. Otherwise Android pops one page and other
        /// platforms pop to the root.
        /// </summary>
        public virtual void OnResetViewState (object sender, EventArgs e)
        {
            ResetViewState?.Invoke(this, e);
            // This will cause the page to be reloaded because the primary reload method for a page is on appearing
            if (CurrentPage == RootPage)
            {
                if (RootPage is SmartContentPage smartpage)
                {
                    smartpage.OnResetViewState(sender, e);
                }
            }
            else
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    PopAsync();
                }
                else
                {
                    PopToRootAsync();
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On Resume change the color of the background and set it back to none
            if (Device.RuntimePlatform == Device.Android && Navigation.ModalStack.Count > 0 && BackgroundColor == Color.Default)
            {
                SetDynamicResource(BackgroundColorProperty, "ColorBackground");
            }
        }

        /// <summary>
        /// Always returns true, so the system back action never runs; at the root with no modal,
        /// back does nothing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // This handles the case where we are "stuck" in a modal
            if (CurrentPage != RootPage)
            {
                PopAsync();
            }
            else if (Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync();
            }
            return true;
        }
    }
}
