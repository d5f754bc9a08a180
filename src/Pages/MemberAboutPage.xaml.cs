/*
 * Shows a member's details with the page as its own binding source, scrolls the table to the top
 * whenever ResetViewState fires, and opens a newsfeed for a tapped hashtag.
 */
using OrbiterApp.Controls;
using OrbiterApp.Models;
using Xamarin.Forms;

namespace OrbiterApp.Pages
{
    public partial class MemberAboutPage : SmartContentPage
    {
        public MemberDetails Member { get; set; }

        public MemberAboutPage(MemberDetails member)
        {
            Member = member;

            BindingContext = this;

            InitializeComponent();

            // TableView1 exists only after InitializeComponent, and CleanUpCode removes this same
            // handler.
            ResetViewState += TableView1.ScrollToTop;
        }

        protected override void CleanUpCode()
        {
            ResetViewState -= TableView1.ScrollToTop;
            base.CleanUpCode();
        }

        async void OnHashtagTap(object sender, System.EventArgs e)
        {
            // The tapped link's hashtag seeds the new newsfeed page.
            await Navigation.PushAsync(new NewsfeedPage((e as LinkTappedEventArgs).Hashtag));
        }

    }
}
