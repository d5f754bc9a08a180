/*
 * Shows a member's avatar with a presence dot, an inactivity label and loading or error
 * placeholders. It uses four bindable inputs: Member, IconSize, Inactivity and
 * FadeAnimationEnabled. The remaining properties are plain getters computed from those inputs, so
 * the static change callbacks raise PropertyChanged for them by name. The constructor points the
 * XAML content at this instance so its bindings read these properties.
 */
using OrbiterApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberWithPresenceView : ContentView
    {
        public static readonly BindableProperty MemberProperty = BindableProperty.Create(
            propertyName: "Member",
            returnType: typeof(Member),
            declaringType: typeof(MemberWithPresenceView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnMemberChanged);

        public Member Member
        {
            get => (Member)GetValue(MemberProperty);
            set => SetValue(MemberProperty, value);
        }

        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(
            propertyName: "IconSize",
            returnType: typeof(int),
            declaringType: typeof(MemberWithPresenceView),
            defaultValue: 40,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIconSizeChanged);

        public int IconSize
        {
            get => (int)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        /// <summary>
        /// Multiplication and division run in integer arithmetic before widening to double, so
        /// fractions are truncated: IconSize 40 gives 12, and 45 gives 540/40 = 13 rather than
        /// 13.5.
        /// </summary>
        public double DotSize => IconSize * 12 / 40;
        /// <summary>
        /// Adds room for the border, 4 up to size 100 and 6 above it; IconSize 40 gives 12 + 4 =
        /// 16.
        /// </summary>
        public double DotSizeWithBorder => DotSize + (IconSize > 100 ? 6 : 4);
        public Thickness DotSizeWithBorderMargin => new Thickness(0, 0, marginCorrector, marginCorrector);

        /// <summary>
        /// Used as a negative right and bottom margin, with the same 100 threshold as the border
        /// width.
        /// </summary>
        private int marginCorrector => IconSize <= 100 ? -2 : -3;

        /// <summary>
        /// Only two placeholder image sizes exist, so anything above 40, even 41, uses the 72
        /// variant.
        /// </summary>
        private int placeholderSize => IconSize > 40 ? 72 : 40;

        /// <summary>
        /// For example, IconSize 60 resolves to loading72circle.png.
        /// </summary>
        public string LoadingImage => $"resource://OrbiterApp.Resources.loading{placeholderSize}circle.png";
        public string ErrorImage => $"resource://OrbiterApp.Resources.loaderror{placeholderSize}circle.png";

        public static readonly BindableProperty InactivityProperty = BindableProperty.Create(
            propertyName: "Inactivity",
            returnType: typeof(string),
            declaringType: typeof(MemberWithPresenceView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnInactivityChanged);

        public string Inactivity
        {
            get => (string)GetValue(InactivityProperty);
            set => SetValue(InactivityProperty, value);
        }

        public bool IsInactivityVisible => !string.IsNullOrEmpty(Inactivity);

        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(
            propertyName: "FadeAnimationEnabled",
            returnType: typeof(bool),
            declaringType: typeof(MemberWithPresenceView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }

        /// <summary>
        /// A null Member yields false, so the grey circle needs both an offline member and a
        /// non-empty Inactivity.
        /// </summary>
        public bool ShowGreyCircle => (Member?.IsOffline ?? false) && IsInactivityVisible;

        public MemberWithPresenceView()
        {
            InitializeComponent();

            // Only the content's context is set, so the view's own BindingContext still comes from
            // its parent, and outer bindings on Member and the other inputs resolve there.
            Content.BindingContext = this;
        }

        /// <summary>
        /// Any new property derived from IconSize must also be notified here, or bound visuals keep
        /// stale values.
        /// </summary>
        private static void OnIconSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MemberWithPresenceView).OnPropertyChanged("DotSize");
            (bindable as MemberWithPresenceView).OnPropertyChanged("DotSizeWithBorder");
            (bindable as MemberWithPresenceView).OnPropertyChanged("DotSizeWithBorderMargin");
            (bindable as MemberWithPresenceView).OnPropertyChanged("LoadingImage");
            (bindable as MemberWithPresenceView).OnPropertyChanged("ErrorImage");
        }

        private static void OnInactivityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MemberWithPresenceView).OnPropertyChanged("Inactivity");
            (bindable as MemberWithPresenceView).OnPropertyChanged("IsInactivityVisible");
            (bindable as MemberWithPresenceView).OnPropertyChanged("ShowGreyCircle");
        }

        /// <summary>
        /// This fires only when a different Member object is assigned, so a change to IsOffline on
        /// the same instance does not refresh ShowGreyCircle.
        /// </summary>
        private static void OnMemberChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MemberWithPresenceView).OnPropertyChanged("ShowGreyCircle");
        }
    }
}
