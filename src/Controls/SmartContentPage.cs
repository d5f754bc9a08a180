/*
 * Base content page that tracks whether it is the visible page inside a tab, runs subclass cleanup
 * once when popped, and toggles a registered SectionTabs control on Android. Tab selection, a
 * first appearance after a tab change and OnAppearing all go through InvokeOnAppearingInTab. That
 * method drops repeats within 200 ms before calling OnAppearingInTab, which sets IsPageActive,
 * while OnDisappearing clears it. Section tabs are shown on each appearance once
 * InitSectionTabsForScroll has supplied the control.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Humanizer;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartContentPage : ContentPage
    {
        private bool _tabChangedFirstAppearingDone;
        private bool _isPageActive;
        private DateTime? _lastOnAppearingInTab;
        private bool cleanupDone;

        #region ViewState

        public event EventHandler ResetViewState;
        public event EventHandler PoppedFromNavigation;

        public virtual void OnResetViewState(object sender, EventArgs e)
        {
            this.ResetViewState?.Invoke(this, e);
        }

        /// <summary>
        /// Handlers run before CleanUp, so they still see state that CleanUpCode may release.
        /// </summary>
        public virtual void OnPoppedFromNavigation(object sender, EventArgs e)
        {
            this.PoppedFromNavigation?.Invoke(this, e);
            this.CleanUp();
        }

        #endregion

        #region Navigation

        public bool TabChangedFirstAppearingDone
        {
            get { return _tabChangedFirstAppearingDone; }

            set
            {
                _tabChangedFirstAppearingDone = value;
                OnPropertyChanged(nameof(TabChangedFirstAppearingDone));
            }
        }

        public bool IsPageActive
        {
            get { return _isPageActive; }

            set
            {
                _isPageActive = value;
                OnPropertyChanged(nameof(IsPageActive));
            }
        }

        public virtual void OnTabChangedFirstAppearing()
        {
            this.InvokeOnAppearingInTab();
        }

        public virtual void OnTabSelected()
        {
            this.InvokeOnAppearingInTab();
        }

        /// <summary>
        /// Overrides should call the base so that IsPageActive is still set.
        /// </summary>
        public virtual void OnAppearingInTab()
        {
            this.IsPageActive = true;
        }

        private void InvokeOnAppearingInTab()
        {
            if (_lastOnAppearingInTab != null)
            {
                // Tab selection and appearing can both fire for one switch. For example, a run at
                // t=0 blocks a call at t=150 ms, while a call at t=250 ms runs. The timestamp is
                // updated only on runs, so the window counts from the last run.
                if (DateTime.UtcNow.Subtract(_lastOnAppearingInTab.Value).TotalMilliseconds < 200)
                {
                    return;
                }
            }

            _lastOnAppearingInTab = DateTime.UtcNow;

            this.OnAppearingInTab();
        }

        #endregion

        #region Clean up

        protected virtual void CleanUpCode()
        {
        }

        /// <summary>
        /// If CleanUpCode throws, the flag stays unset, so a later call tries again.
        /// </summary>
        public void CleanUp()
        {
            if (this.cleanupDone)
            {
                // Invoke it only once
                return;
            }

            this.CleanUpCode();
            this.cleanupDone = true;
        }

        #endregion

        #region Xamarin

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The page counts as appearing in a tab only when its SmartNavigationPage is the
            // TabbedPage's current page. Until TabChangedFirstAppearingDone is true, this path
            // does not call the in-tab hook.
            if (Parent is SmartNavigationPage navPage && navPage.Parent is TabbedPage tabPage && tabPage.CurrentPage == navPage)
            {
                // Check needs to be here, because page can be tab item only on first OnAppearing
                if (this.TabChangedFirstAppearingDone)
                {
                    this.InvokeOnAppearingInTab();
                }
            }

            await this.ShowSectionTabs();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.IsPageActive = false;
        }

        #endregion

        #region Section Tabs

        SectionTabs SectionTabs;

        public void InitSectionTabsForScroll(SectionTabs sectionTabs)
        {
            this.SectionTabs = sectionTabs;
        }

        public async Task HideSectionTabs()
        {
            // Hiding applies only on Android and only with a registered control; otherwise this
            // does nothing.
            if (this.SectionTabs == null || Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            if (Application.Current.MainPage is BottomBarPage mainPage) // Android fix
            {
                try
                {
                    mainPage.HideBottomBarOnAndroid();
                }
                catch (NullReferenceException)
                {
                }
            }

            await Device.InvokeOnMainThreadAsync(() =>
            {
                this.SectionTabs.IsVisible = false;
            });
        }

        public async Task ShowSectionTabs()
        {
            if (this.SectionTabs == null || Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // A row with a single section is never shown here.
            if (this.SectionTabs.Sections.Split(',').Count() <= 1)
            {
                return;
            }

            // An already visible row returns early without showing the bottom bar again.
            if (this.SectionTabs.IsVisible)
            {
                return;
            }

            if (Application.Current.MainPage is BottomBarPage mainPage) // Android fix
            {
                try
                {
                    mainPage.ShowBottomBarOnAndroid();
                }
                catch (NullReferenceException)
                {
                }
            }

            await Device.InvokeOnMainThreadAsync(() =>
            {
                this.SectionTabs.IsVisible = true;
            });
        }

        #endregion
    }
}
