/*
 * Declares a view with three bindable properties: an ad unit id (default empty string), and two
 * flags, ShowAd and AndShowAd, that default to true. It defines no drawing or layout of its own,
 * so it only stores these values for bindings and for whatever renders it.
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class AdMobView : View
    {
        /// <summary>
        /// The default is string.Empty rather than null, so the getter returns an empty string
        /// until a value is set.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);

        public string AdUnitId
        {
            get => (string)GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }

        public static readonly BindableProperty ShowAdProperty =
            BindableProperty.Create(nameof(ShowAd), typeof(bool), typeof(AdMobView), true);

        public bool ShowAd
        {
            get => (bool)GetValue(ShowAdProperty);
            set => SetValue(ShowAdProperty, value);
        }

        public static readonly BindableProperty AndShowAdProperty =
            BindableProperty.Create(nameof(AndShowAd), typeof(bool), typeof(AdMobView), true);

        public bool AndShowAd
        {
            get => (bool)GetValue(AndShowAdProperty);
            set => SetValue(AndShowAdProperty, value);
        }
    }
}
