/*
 * Shows a member's icon, with the member, icon size and fade-animation flag as bindable
 * properties. The constructor binds the content to the view itself, so the XAML can reach these
 * properties and the loading and error placeholder paths, which choose a 72 or 40 circle image
 * from embedded resources.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrbiterApp.Models;

namespace OrbiterApp.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberIconView : ContentView
    {     
        public static readonly BindableProperty MemberProperty = BindableProperty.Create("Member",
                                                     typeof(Member),
                                                     typeof(MemberIconView),
                                                     null);
        public Member Member
        {
            get { return (Member)GetValue(MemberProperty); }
            set { SetValue(MemberProperty, value); }
        }

        /// <summary>
        /// The default of 40 matches the smaller placeholder, so an unset size uses the 40 images.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create("IconSize",
                                                     typeof(int),
                                                     typeof(MemberIconView),
                                                     40);
        public int IconSize
        {
            get { return (int)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create("FadeAnimationEnabled",
                                                   typeof(bool),
                                                   typeof(MemberWithPresenceView),
                                                   true);
        public bool FadeAnimationEnabled
        {
            get { return (bool)GetValue(FadeAnimationEnabledProperty); }
            set { SetValue(FadeAnimationEnabledProperty, value); }
        }

        int placeholderSize
        {
            get {                 
                // Only two variants exist: IconSize 60 gives 72, while 40 or less, including zero
                // or negative, gives 40.
                return IconSize > 40 ? 72 : 40;
            }
        }
        public string LoadingImage
        {
            get { return $"resource://OrbiterApp.Resources.loading{placeholderSize}circle.png"; }
        }
        public string ErrorImage
        {
            get { return $"resource://OrbiterApp.Resources.loaderror{placeholderSize}circle.png"; }
        }

        public MemberIconView()
        {
            InitializeComponent();
            // Setting the content's context, not the view's, leaves the view's own BindingContext
            // for the parent to bind Member through.
            this.Content.BindingContext = this;
        }
    }
}
