/*
 * Image cell with bindable visibility, accessory style, toggle state and iOS cell style; only the
 * toggle state has behaviour here, raising OnChanged through its property callback. On Android,
 * every file image assigned to the cell has hyphens in its name replaced with underscores before
 * use.
 */
using System.Runtime.CompilerServices;
using Humanizer;
using OrbiterApp.Helpers;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartCell : ImageCell
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(SmartCell), true);
        public static readonly BindableProperty AccessoryProperty = BindableProperty.Create(nameof(Accessory), typeof(AccessoryStyle), typeof(SmartCell), AccessoryStyle.None);
        /// <summary>
        /// TwoWay: the toggle state goes out to the binding and a loaded value shows; OnChanged
        /// fires on every value change, including those set in code.
        /// </summary>
        public static readonly BindableProperty OnProperty = BindableProperty.Create(nameof(On), typeof(bool), typeof(SmartCell), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((SmartCell)bindable).OnChanged?.Invoke(bindable, new ToggledEventArgs((bool)newValue)));
        public static readonly BindableProperty IosCellStyleProperty = BindableProperty.Create(nameof(IosCellStyle), typeof(IosCellStyle), typeof(SmartCell), IosCellStyle.Value1);

        public event System.EventHandler<ToggledEventArgs> OnChanged;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public AccessoryStyle Accessory
        {
            get => (AccessoryStyle)GetValue(AccessoryProperty);
            set => SetValue(AccessoryProperty, value);
        }

        public bool On
        {
            get => (bool)GetValue(OnProperty);
            set => SetValue(OnProperty, value);
        }

        public IosCellStyle IosCellStyle
        {
            get => (IosCellStyle)GetValue(IosCellStyleProperty);
            set => SetValue(IosCellStyleProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = default(string))
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(ImageSource) && Device.RuntimePlatform == Device.Android)
            {
                // Only file-based sources are rewritten; other image source types pass through
                // unchanged.
                if (ImageSource is FileImageSource image)
                {
                    // Android resource names cannot contain hyphens, so for example
                    // "arrow-left.png" becomes "arrow_left.png".
                    image.File = image.File.Replace("-", "_");
                    ImageSource = image;
                }
            }
        }
    }
}
