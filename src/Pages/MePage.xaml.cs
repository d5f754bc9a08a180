/*
 * Code-behind for the account tab, which acts as its own binding source for the member's profile,
 * photos, location mode and app version. The first tab appearance loads the account inside a
 * loading dialog, and later "MePageUpdated" messages trigger the same reload. Every load and the
 * profile-editor fetch share one cancellation source, so each cancels whatever request was in
 * flight. Tap handlers build action sheets or push pages. Photo uploads and location or username
 * changes call the backend, then update local state or reload the account.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Plugin.StoreReview;
using Xamarin.Essentials;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Fragments;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using OrbiterApp.Views;

namespace OrbiterApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MePage : SmartContentPage
    {
        public Color TransparentDarkenMask => Color.FromRgba(0.2, 0.2, 0.2, 0.7);

        /// <summary>
        /// Backing field for the flag that marks the profile picture as busy; UploadPhoto sets it
        /// and always clears it again.
        /// </summary>
        bool _isProfilePicUpdating;
        public bool IsProfilePicUpdating
        {
            get => _isProfilePicUpdating;
            set
            {
                _isProfilePicUpdating = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shared by LoadCurrentMember and MemberEditTap: each cancels the previous source before
        /// creating its own, so only the latest request keeps a live token.
        /// </summary>
        CancellationTokenSource cts = null;
        /// <summary>
        /// Set for the whole of a load; a call made while it is set returns at once without
        /// reloading.
        /// </summary>
        bool _isLoadingMember;

        /// <summary>
        /// Placeholder account whose name is shown until the first load replaces the whole object.
        /// </summary>
        MemberAccount _member = new MemberAccount { UserName = "Loading..." };
        public MemberAccount Member
        {
            get => _member;
            set
            {
                _member = value;
                OnPropertyChanged();
            }
        }

        AccountService AccountService => (Xamarin.Forms.Application.Current as App).AccountService;

        ObservableCollection<PhotoImageView> _publicPhotos = new ObservableCollection<PhotoImageView>();
        ObservableCollection<PhotoImageView> _privatePhotos = new ObservableCollection<PhotoImageView>();
        /// <summary>
        /// The setter ignores the instance it already holds. Loads refill this collection in place,
        /// so bound views get Clear/Add notifications rather than a new collection.
        /// </summary>
        public ObservableCollection<PhotoImageView> PublicPhotos
        {
            get => _publicPhotos;
            set
            {
                if (value == _publicPhotos) return;
                _publicPhotos = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<PhotoImageView> PrivatePhotos
        {
            get => _privatePhotos;
            set
            {
                if (value == _privatePhotos) return;
                _privatePhotos = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Persists the setting straight away. It also raises LocationIcon, because that icon is
        /// derived from the same setting.
        /// </summary>
        public bool IsAutoUpdatePlaceName
        {
            get => Configuration.LocationUpdatePlaceName;
            set
            {
                Configuration.LocationUpdatePlaceName = value;
                Configuration.SaveChanges();
                OnPropertyChanged();
                OnPropertyChanged(nameof(LocationIcon));
            }
        }

        /// <summary>
        /// Combines both app version parts, e.g. "1.2 (build 34)".
        /// </summary>
        public string Version => AppInfo.VersionString + " (build " + AppInfo.BuildString + ")";

        /// <summary>
        /// Chooses the pin icon from the auto-update setting: "pin-security" when automatic naming
        /// is off, "pin-3" when it is on.
        /// </summary>
        public string LocationIcon
        {
            get
            {
                if (Configuration.LocationUpdatePlaceName == false) return "pin-security";
                else return "pin-3";
            }
        }

        /// <summary>
        /// The binding context is set before InitializeComponent, so XAML bindings resolve against
        /// this page from the start.
        /// </summary>
        public MePage()
        {
            BindingContext = this;
            InitializeComponent();

            ResetViewState += TableView1.ScrollToTop;

            // Reloads only after the first tab appearance has finished, because before that
            // OnTabChangedFirstAppearing performs the initial load itself.
            MessagingCenter.Subscribe<Models.Member>(this, "MePageUpdated", member =>
            {
                if (this.TabChangedFirstAppearingDone) LoadCurrentMember().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Removes the scroll handler and message subscription added in the constructor, so the
        /// messaging center no longer calls back into this page.
        /// </summary>
        protected override void CleanUpCode()
        {
            ResetViewState -= TableView1.ScrollToTop;

            MessagingCenter.Unsubscribe<Models.Member>(this, "MePageUpdated");

            base.CleanUpCode();
        }

        /// <summary>
        /// The loading dialog stays on screen until the first load completes or fails, since
        /// disposing it closes it.
        /// </summary>
        public override async void OnTabChangedFirstAppearing()
        {
            base.OnTabChangedFirstAppearing();

            using (UserDialogs.Instance.Loading())
                await LoadCurrentMember();
        }

        public override void OnAppearingInTab()
        {
            base.OnAppearingInTab();

            // Runs on iOS only, and only after the first load has populated the table.
            if (TabChangedFirstAppearingDone && Device.RuntimePlatform == Device.iOS)
                TableView1.FixLayout();
        }

        /// <summary>
        /// Fetches the account through the shared cancellation source, then rebuilds both photo
        /// lists as icon-sized views. Any error other than cancellation is shown in an alert. The
        /// busy flag is cleared in finally, so a failed load does not block later ones.
        /// </summary>
        async Task LoadCurrentMember()
        {
            if (_isLoadingMember) return;
            _isLoadingMember = true;

            // Because overlapping loads are refused above, what this usually cancels is a pending
            // editor fetch from MemberEditTap.
            cts?.Cancel();
            cts = new CancellationTokenSource();
            try
            {
                Member = await Data.Retrieve((IOrbiterApi api) => api.GetMemberAccount(true, cts.Token));

                PublicPhotos.Clear();
                foreach (var photo in Member.PublicPhotos)
                    PublicPhotos.Add(new PhotoImageView(photo, PhotoSize.Icon60));

                PrivatePhotos.Clear();
                foreach (var photo in Member.PrivatePhotos)
                    PrivatePhotos.Add(new PhotoImageView(photo, PhotoSize.Icon60));
            }
            catch (OperationCanceledException)
            {
                // Cancelled on purpose, by a newer load or by opening the editor.
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
            finally
            {
                _isLoadingMember = false;
            }
        }

        /// <summary>
        /// Cancels any running load, then fetches the editable profile and pushes the editor while
        /// the loading dialog is still open. Every exception, cancellation included, ends in an
        /// alert.
        /// </summary>
        async void MemberEditTap(object sender, EventArgs args)
        {
            cts?.Cancel();
            cts = new CancellationTokenSource();

            try
            {
                using (UserDialogs.Instance.Loading())
                {
                    var profile = await Data.Retrieve((IOrbiterApi api) => api.GetMemberProfileEdit(cts.Token));
                    await Navigation.PushAsync(new MemberEditPage(profile));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
        }

        /// <summary>
        /// The background location update is awaited before the profile opens.
        /// </summary>
        async void OnProfileToolbarItemActivated(object sender, EventArgs args)
        {
            await LocationService.BackgroundUpdateAsync(AccountService.CurrentCommunity);

            await Member.UINavigateToProfileAsync(this);
        }

        /// <summary>
        /// Both upload choices pass isPrimary with isPrivate left false, so they use the public
        /// slider. The remove option appears only when a profile photo exists.
        /// </summary>
        void OnChangeProfilePhotoTap(object sender, EventArgs args)
        {
            var config = new ActionSheetConfig { Title = "CHANGE PROFILE PHOTO" };

            config.Add("Take a Photo", async () => await UploadPhoto(isPrimary: true, fromCamera: true), icon: "ic_as_camera");
            config.Add("Pick from Album", async () => await UploadPhoto(isPrimary: true, fromCamera: false), icon: "ic_as_folder");

            if (Member.HasProfilePhoto)
                config.Add("Remove Profile Photo", async () => await Member.UIRemoveProfilePhoto(this), icon: "ic_as_remove");

            UserDialogs.Instance.ActionSheet(config.SetCancel());
        }

        /// <summary>
        /// Opens a modal single-line editor capped at 20 characters.
        /// </summary>
        async void OnUsernameTap(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SmartNavigationPage(
                new EditorPage(EditorType.TextEditor)
                {
                    Title = "Change Username",
                    TextMaxLength = 20,
                    PreventNewLine = true,
                    EntryPlaceholder = "Enter your new username",
                    Caption = "\n- Must start with a letter.\n- Up to 20 characters.\n- No spaces or symbols.\n- Must be unique (no one else can have it).",
                    OnDoneAsync = async (newText) =>
                    {
                        // The trimmed name is sent to the backend. Only after that succeeds are
                        // the current account, its saved favorite and the bound member updated, in
                        // that order. Returning false on failure and true on success tells the
                        // editor whether the change worked.
                        newText = newText.Trim();
                        try
                        {
                            await Data.Update((IOrbiterApi api) => api.ChangeUserName(newText));
                            AccountService.Current.UserName = newText;
                            await AccountService.AddOrUpdateFavoriteAsync(AccountService.Current);
                            Member.UserName = newText;
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Oops...", ex.Message, "Dismiss");
                            return false;
                        }
                        return true;
                    }
                }), true);
        }

        async void OnLocationTap(object sender, EventArgs e)
        {
            // On iOS, denied location access offers a jump to Settings. Choosing Settings leaves
            // without a sheet; choosing Ignore falls through and still shows it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status == PermissionStatus.Denied)
                {
                    if (await DisplayAlert("Location access denied", "It seems that this app doesn't have the permission to get your location. You can change this in your device's Settings.", "Settings", "Ignore"))
                    {
                        AppInfo.ShowSettingsUI();
                        return;
                    }
                }
            }

            var currentPlacesList = await LocationService.GetCurrentPlacesAsync();
            // Captured once, so every check mark below reflects the state at the moment the sheet
            // was built.
            var isAutomaticSelected = IsAutoUpdatePlaceName;

            var config = new ActionSheetConfig();

            // After the update, the automatic mode is saved and the dialog is kept open for
            // another 500 ms before it closes.
            config.Add("Automatic (recommended)", async () =>
            {
                using (UserDialogs.Instance.Loading("Updating..."))
                {
                    await LocationService.UpdateProfileLocationAndPlace();
                    IsAutoUpdatePlaceName = true;
                    await Task.Delay(500);
                }
            },
            icon: isAutomaticSelected ? "ic_as_check" : "spacer24");

            // One entry per current place. An entry is checked only when automatic mode is off and
            // its name equals the member's place name.
            foreach (var customPlacemark in currentPlacesList)
            {
                config.Add(customPlacemark.PlaceName, async () =>
                {
                    await LocationService.UpdateProfileLocationAndPlace(customPlacemark);
                    IsAutoUpdatePlaceName = false;
                },
                icon: (!isAutomaticSelected && Member.PlaceName == customPlacemark.PlaceName) ? "ic_as_check" : "spacer24");
            }

            // Checked when automatic mode is off and the member's place name matches none of the
            // listed places. For example, with auto off and place "Harbor" absent from the list,
            // only this entry shows the check.
            config.Add("Other Fixed Location...",
                async () =>
                {
                    await Navigation.PushAsync(new LocationPicker(async (customPlacemark) =>
                    {
                        await LocationService.UpdateProfileLocationAndPlace(customPlacemark);
                        IsAutoUpdatePlaceName = false;
                    }, showNearbyList: false, requestCurrentLocation: false));
                },
                icon: (isAutomaticSelected || currentPlacesList.Select(cp => cp.PlaceName).Contains(Member.PlaceName)) ? "spacer24" : "ic_as_check");

            config.Add("Tips and Privacy", async () => await AccountService.ShowLocationTipsWebpageAsync(this), icon: "ic_as_policy");

            UserDialogs.Instance.ActionSheet(config.SetCancel());
        }

        async void OnPhotoSliderPhotoTap(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not photo views, or that have no photo, are ignored.
            var photo = (e.Item as PhotoImageView)?.Photo;
            if (photo != null)
                await photo.UINavigateToCommentsAsync(this, false, PostDisplayModes.WithActionButtons);
        }

        void OnPhotoSliderAddPhotoTap(object sender, EventArgs e)
        {
            // A slider whose StyleId is "Private" uploads private photos; any other StyleId is
            // treated as public.
            var photoSlider = sender as PhotoSliderCell;
            var isPrivate = photoSlider.StyleId == "Private";

            var config = new ActionSheetConfig()
            {
                Title = isPrivate ? "ADD A PRIVATE PHOTO" : "ADD A PUBLIC PHOTO",
                Message = isPrivate 
                    ? "Private photos are visible only to people you unlock them to. You can unlock your private photos to someone after they send you a request." 
                    : "Public photos are subject to our photo policy. Non-compliant users will have their photo removed and risk being banned."
            };

            // The photo policy link is offered only for public uploads.
            if (!isPrivate)
                config.Add("Read our Photo Policy", async () => await AccountService.ShowPhotoPolicyWebpageAsync(this), icon: "ic_as_policy");

            config.Add("Take a Photo", async () => await UploadPhoto(isPrivate, fromCamera: true), icon: "ic_as_camera");
            config.Add("Pick from Album", async () => await UploadPhoto(isPrivate, fromCamera: false), icon: "ic_as_folder");

            UserDialogs.Instance.ActionSheet(config.SetCancel());
        }

        async void OnPhotoSliderMorePhotosTap(object sender, EventArgs e)
        {
            // The private or public choice comes from the sender's StyleId, as in
            // OnPhotoSliderAddPhotoTap.
            var isPrivate = (sender as PhotoSliderCell).StyleId == "Private";
            await Navigation.PushAsync(new PhotosPage(PhotosListIntents.MemberPhotos, Member.Id, isPrivate) { Title = "My Photos" });
        }

        async void OnPrivateViewersTap(object sender, EventArgs e) => await Member.UINavigateToUnlockedAsync(this);

        async void OnBlockedMembersTap(object sender, EventArgs e) => await Member.UINavigateToBlockedAsync(this);

        async void OnChangePasswordTap(object sender, EventArgs e) => await Navigation.PushAsync(new ChangePasswordPage());

        async void OnSupportTap(object sender, EventArgs e) => await AccountService.SubmitTicketAsync("Support Request");

        async void OnReviewTap(object sender, EventArgs e) => await CrossStoreReview.Current.RequestReview(false);

        async void OnSocialLinksTap(object sender, EventArgs e) => await Navigation.PushAsync(new SocialMediaPage(Member.CommunityInfo, AccountService.CurrentCommunity));

        async void OnRulesTap(object sender, EventArgs e) => await AccountService.ShowRulesWebpageAsync(this);

        async void OnLegalTap(object sender, EventArgs e) => await AccountService.ShowLegalNoticesWebpageAsync(this);

        async void OnSettingsTap(object sender, EventArgs e) => await Navigation.PushAsync(new SettingsPage());

        async void OnPlanTap(object sender, EventArgs e) => await Navigation.PushAsync(new PremiumPlansPage());

        async void OnVersionTap(object sender, EventArgs e) => await Navigation.PushModalAsync(new WhatsNewPage());

        void OnSignOutTap(object sender, EventArgs e)
        {
            // The message names the current community, so a current community must exist when the
            // sheet opens.
            var config = new ActionSheetConfig()
            {
                Title = "You'll be signed out and appear as offline",
                Message = "To stay online and switch between communities, go to Feeds tab and tap the " + AccountService.CurrentCommunity.Name + " logo."
            };

            // On Android the explanation is moved into the title and the message is cleared.
            if (Device.RuntimePlatform == Device.Android)
            {
                config.Title = config.Message;
                config.Message = null;
            }

            config.Add("Sign Out", async () =>
            {
                try
                {
                    // A failed sign-out is reported in an alert, and the page stays as it is.
                    await AccountService.SignOutAsync(true);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Oops...", ex.Message, "Dismiss");
                }
            },
            icon: "ic_as_signout");

            UserDialogs.Instance.ActionSheet(config.SetCancel());
        }

        /// <summary>
        /// Marks the target slider as uploading only once a file is actually chosen; cancelling the
        /// picker leaves both flags untouched. After the upload it reloads the account, and the
        /// finally block clears both busy flags on success, failure or cancel.
        /// </summary>
        async Task UploadPhoto(bool isPrivate = false, bool isPrimary = false, bool fromCamera = false)
        {
            var photoSlider = isPrivate ? PrivatePhotosSlider : PublicPhotosSlider;
            try
            {
                using (var file = fromCamera ? await Helpers.Media.TakePhoto() : await Helpers.Media.PickPhoto())
                    if (file != null)
                    {
                        photoSlider.IsUploading = true;
                        // The profile picture is marked busy only for public uploads that are
                        // primary or made while no profile photo exists. For example, a first
                        // public photo gives true, while any private photo gives false.
                        IsProfilePicUpdating = !isPrivate && (!Member.HasProfilePhoto || isPrimary);

                        await Helpers.Media.UploadPhoto(file, isPrivate, isPrimary);
                        // If another load is already running, this returns without reloading, so
                        // the new photo shows up only after the next load.
                        await LoadCurrentMember();
                    }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Oops...", ex.Message, "Dismiss");
            }
            finally
            {
                photoSlider.IsUploading = false;
                IsProfilePicUpdating = false;
            }
        }
    }
}
