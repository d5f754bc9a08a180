/*
 * Shows one community's page, themed for that community, and sends the user to sign-in,
 * registration, the website, rules, legal notices, support and social links. The constructor sets
 * Community and binds the page to itself. Each appearance starts a background fetch of
 * CommunityInfo, which the social-links page uses.
 */
using System;
using System.Threading.Tasks;
using OrbiterApp.Backend;
using OrbiterApp.Helpers;
using System.Drawing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrbiterApp.Models;
using static OrbiterApp.Models.Switcher;
using Color = Xamarin.Forms.Color;

namespace OrbiterApp.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommunityPage : ContentPage
	{
        /// <summary>
        /// Read from the running App when the page is constructed, so every page shares that App's
        /// service.
        /// </summary>
        private AccountService AccountService { get; set; } = (Application.Current as App).AccountService;
	    public CommunityInfo CommunityInfo { get; set; }
	    public Community Community { get; set; }

	    /// <summary>
	    /// Pixel width divided by density gives the width in device-independent units; times 9/16
	    /// gives a 16:9 height. For example, 1080 px at density 3 gives 360, then 202.5. The
	    /// expression runs left to right on a double, so 9/16 is never integer-divided to zero.
	    /// </summary>
	    public double HeroImageHeight => 

            DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density
            * 9/16;

		public CommunityPage (Community community)
		{
		    Community = community;
			InitializeComponent();
            // XAML bindings resolve against the page's own properties, such as CommunityInfo and
            // HeroImageHeight.
            BindingContext = this;

            if (Device.RuntimePlatform == Device.Android) { Title = "Gardarex Communities"; }

            AccountService.UseTheme(Community);
        }

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();

            // Not awaited, so appearing is not held up; errors are handled inside the fetch.
            FetchCommunityInfo().ConfigureAwait(false);
	    }

	    /* =============================================================================================================
	     * EVENTS
	     * ======================================================================================================== */

        async void OnSignInTap(object sender, EventArgs e)
	    {
            await Navigation.PushAsync(new LoginPage(Community));
	    }

        async void OnJoinTap(object sender, EventArgs e)
	    {
	        var webView = new WebView 
            {
                Source = $"https://www.{Community.Domain}/Account/Register?inApp=true"
            };

	        // Starts a day in the past so the first matching navigation is never throttled.
	        var _navigatingLastTriggered = DateTime.UtcNow.AddDays(-1);
	        webView.Navigating += async (s, args) => 
            {

	            var url = args.Url.ToLower();

                // Other URLs load normally in the web view.
                if(!(url.Contains("/account/") || url.Contains("/servicedesk/"))) { return; }

                // Matching navigations less than two seconds after the last handled one are
                // cancelled, so one action is not handled twice.
                if(DateTime.UtcNow.Subtract(_navigatingLastTriggered).TotalSeconds < 2)
                {
                    args.Cancel = true;
                    return; 
                }

                _navigatingLastTriggered = DateTime.UtcNow;
                
                if(url.Contains("/account/logon"))
                {
                    // Replaces the registration page with the login page instead of stacking it.
                    await Navigation.PopAsync(false);
                    await Navigation.PushAsync(new LoginPage(Community));
                }
                else if(url.Contains("/servicedesk/"))
                {
                    // Stops the web view loading the service desk and shows the membership
                    // agreement instead.
                    args.Cancel = true;
                    await AccountService.ShowMembershipAgreementWebpageAsync(this);
                }

            };

	        var page = new ContentPage { Title = "Create an Account", Content = webView };

            await Navigation.PushAsync(page);
            await AccountService.DisplayNotices(Community.Code, true);

        }

        async void OnPreRegisterTap(object sender, EventArgs e)
        {
            // Launched communities open their own site; others open a pre-launch application page.
            // Failures to open the browser are ignored.
            try
            {

                var url = Community.HasLaunched 
                          ? $"https://{Community.Domain}" 
                          : $"https://prelaunch.gardarex.com/{Community.Domain}/apply?d={Community.Domain}";


                await Browser.OpenAsync(url, new BrowserLaunchOptions 
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    PreferredControlColor = Configuration.GetResource<Color>("ColorText")
                });
            }

            catch (Exception exception) { }
        }

        async void OnRulesTap(object sender, EventArgs e)
	    {
            await AccountService.ShowRulesWebpageAsync(this);
	    }

        async void OnLegalTap(object sender, EventArgs e)
	    {
            await AccountService.ShowLegalNoticesWebpageAsync(this);
	    }

	    async void OnContactUsTap(object sender, EventArgs e)
	    {
            await AccountService.SubmitTicketAsync("Request for information", null, Community);
	    }

	    async void OnSocialLinksTap(object sender, EventArgs e)
	    {
	        // CommunityInfo is still null if the fetch has not finished or the community is
	        // pre-launch.
	        await Navigation.PushAsync(new SocialMediaPage(CommunityInfo, Community));
	    }

	    /* =============================================================================================================
	     * PRIVATE
	     * ======================================================================================================== */

        async Task FetchCommunityInfo()
        {
            // Pre-launch communities skip the fetch.
            if(Community.IsPreLaunch) { return; }

            try
            {
                // Backend services are set up for this community before data is retrieved.
                AccountService.InitBackendServices(Community.Name);

                CommunityInfo = await Data.Retrieve<CommunityInfo>(api => api.GetCommunityInfo());
                // CommunityInfo is a plain auto-property, so bindings refresh only through this
                // notification.
                OnPropertyChanged(nameof(CommunityInfo));

            }
            catch(Exception e) { await DisplayAlert("Oops...", e.Message, "Dismiss"); }
        }


    }
}
