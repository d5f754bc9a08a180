/*
 * Extends Editor so it grows with its text up to a bindable MaxHeight, and can return to its first
 * laid-out height when editing completes. Text changes and focus invalidate the measure. Focus
 * also clears the height request and hides the Android bottom bar of a BottomBarPage main page,
 * and Completed shows it again. Changes to Height and MaxHeight both go through SetHeightRequest,
 * which caps the request.
 */
using OrbiterApp;
using OrbiterApp.Controls;
using OrbiterApp.Interfaces;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SmartEditor : Editor
    {
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SmartEditor), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty HorizontalPaddingProperty =
            BindableProperty.Create(nameof(HorizontalPadding), typeof(float), typeof(SmartEditor), 0f, BindingMode.TwoWay);

        /// <summary>
        /// The default of -1 means no cap, because SetHeightRequest only caps when the value is
        /// above zero.
        /// </summary>
        public static readonly BindableProperty MaxHeightProperty =
            BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(SmartEditor), -1.0, BindingMode.TwoWay);

        public static readonly BindableProperty ResetHeightOnCompletedProperty =
            BindableProperty.Create(nameof(ResetHeightOnCompleted), typeof(bool), typeof(SmartEditor), false, BindingMode.TwoWay);

        /// <summary>
        /// The first nonzero Height that was seen, where zero means none has been recorded yet. It
        /// is restored on Completed when ResetHeightOnCompleted is set.
        /// </summary>
        double _initialHeight = 0;

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public float HorizontalPadding
        {
            get { return (float)GetValue(HorizontalPaddingProperty); }
            set { SetValue(HorizontalPaddingProperty, value); }
        }

        public double MaxHeight {
            get { return (double)GetValue (MaxHeightProperty); }
            set { SetValue (MaxHeightProperty, value); }
        }

        public bool ResetHeightOnCompleted
        {
            get { return (bool)GetValue(ResetHeightOnCompletedProperty); }
            set { SetValue(ResetHeightOnCompletedProperty, value); }
        }

        // Include Editor events
        public SmartEditor()
        {
            TextChanged += OnTextChanged;
            Focused += OnFocused;
            Completed += OnCompleted;
        }

        ~SmartEditor() {
            this.TextChanged -= OnTextChanged;
            Focused -= OnFocused;
            Unfocused -= OnCompleted;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        private void OnFocused(object sender, EventArgs e)
        {
            // Setting -1 drops any cap set earlier, so the editor can size to its content while
            // typing.
            HeightRequest = -1;
            InvalidateMeasure();
            if ( Application.Current.MainPage is BottomBarPage mainPageTabs) {
                mainPageTabs.HideBottomBarOnAndroid();
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            if (ResetHeightOnCompleted)
            {
                HeightRequest = _initialHeight;
            }
            InvalidateMeasure();
            if (Application.Current.MainPage is BottomBarPage mainPageTabs)
            {
                mainPageTabs.ShowBottomBarOnAndroid();
            }
        }

        /// <summary>
        /// Tolerance for comparing doubles; a stored height below it counts as unset.
        /// </summary>
        private double EPSILON = 0.00001;
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // When no width was requested (request below zero), the laid-out width is pinned as
            // WidthRequest so later measures keep it.
            if (propertyName == nameof(Width) && Width > 0 && WidthRequest < 0 && Math.Abs(Width - WidthRequest) > EPSILON)
            {
                WidthRequest = Width;
            }        

            // Remember the initial height on the first notification
            if (propertyName == nameof(Height))
            {
                if (_initialHeight < EPSILON)
                {
                    _initialHeight = Height;
                }
                SetHeightRequest();
            }

            if (propertyName == nameof(MaxHeight))
            {
                SetHeightRequest();
            }

            if (propertyName == nameof(Text))
            {
                if (string.IsNullOrEmpty(Text))
                {
                    // Emptied text drops the height request, so the editor shrinks back to its
                    // content size.
                    HeightRequest = -1;
                    InvalidateMeasure();
                }
            }
        }

        private void SetHeightRequest()
        {
            // Example: on iOS, a MaxHeight of 300 with a ChromeHeight of 50 gives a cap of 250.
            // Values of 200 or less are not reduced.
            var maxheight = MaxHeight;
            if (Device.RuntimePlatform == Device.iOS && maxheight > 200)
            {
                maxheight -= DependencyService.Get<IKeyboardProvider>().ChromeHeight;
            }

            if (maxheight > 0 && Height > maxheight)
            {
                HeightRequest = maxheight;
            }
            // On Android, while not focused and with no reset on completion, a cap above the
            // current height clears the request so the editor can resize to its content again.
            if (!ResetHeightOnCompleted && Device.RuntimePlatform == Device.Android && ( maxheight > Height ) && !IsFocused)
            {
                HeightRequest = -1;
                InvalidateMeasure();
            }
        }
    }
}
