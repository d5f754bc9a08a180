/*
 * Adds two bindable settings to ScrollView: ScrollBar, which defaults to showing both bars, and
 * ScrollToTop, which defaults to true. Both bind two-way, so changes made on the view flow back to
 * the bound source. The class only stores these values.
 */
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartScrollView : ScrollView
    {
        public static readonly BindableProperty ScrollBarProperty =
        BindableProperty.Create(nameof(ScrollBar), typeof(ScrollBarStyle), typeof(SmartScrollView), ScrollBarStyle.Both, BindingMode.TwoWay);

        public ScrollBarStyle ScrollBar { get { return (ScrollBarStyle)GetValue(ScrollBarProperty); } set { SetValue(ScrollBarProperty, value); } }

        public static readonly BindableProperty ScrollToTopProperty =
        BindableProperty.Create(nameof(ScrollToTop), typeof(bool), typeof(SmartScrollView), true, BindingMode.TwoWay);

        public bool ScrollToTop { get { return (bool)GetValue(ScrollToTopProperty); } set { SetValue(ScrollToTopProperty, value); } }

    }
}
