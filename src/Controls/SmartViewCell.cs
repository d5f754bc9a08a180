using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    /// <summary>
    /// View cell with a bindable flag to control whether it can be selected.
    /// </summary>
    public class SmartViewCell : ViewCell
    {
        // This is not used by iOS because that uses the whole row
        public static readonly BindableProperty IsSelectableProperty =
            BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(SmartViewCell),
                true, BindingMode.TwoWay);

        public bool IsSelectable { get { return (bool)GetValue(IsSelectableProperty); } set { SetValue(IsSelectableProperty, value); } }

    }
}
