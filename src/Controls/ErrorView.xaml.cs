/*
 * Shows an error panel whose icon, title and message are filled in from the exception assigned to
 * its Exception property. Assigning Exception triggers OnPropertyChanged. It unwraps a
 * CacheFallbackException to its inner exception, chooses the texts by exception type, and resets
 * the margin of the element named Layout, widening it for the no-records case.
 */
using System;
using OrbiterApp.Backend;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorView : ContentView
    {
        /// <summary>
        /// Exception is the input; the three string properties below are derived from it in
        /// OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ExceptionProperty = BindableProperty.Create(nameof(Exception), typeof(Exception), typeof(ErrorView));

        public static readonly BindableProperty ErrorTitleProperty = BindableProperty.Create(nameof(ErrorTitle), typeof(string), typeof(ErrorView));
        public static readonly BindableProperty ErrorMessageProperty = BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(ErrorView));
        public static readonly BindableProperty ErrorIconProperty = BindableProperty.Create(nameof(ErrorIcon), typeof(string), typeof(ErrorView));

        public Exception Exception { get => (Exception)GetValue(ExceptionProperty); set => SetValue(ExceptionProperty, value); }

        public string ErrorTitle { get => (string)GetValue(ErrorTitleProperty); set => SetValue(ErrorTitleProperty, value); }
        public string ErrorMessage { get => (string)GetValue(ErrorMessageProperty); set => SetValue(ErrorMessageProperty, value); }
        public string ErrorIcon { get => (string)GetValue(ErrorIconProperty); set => SetValue(ErrorIconProperty, value); }


        public ErrorView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only a change to Exception is handled; setting it to null leaves the previous icon,
            // title and message in place.
            if (propertyName == nameof(Exception))
            {
                if (Exception != null)
                {
                    var exception = Exception;
                    // The inner exception decides the display, so a cache fallback caused by being
                    // offline still shows the offline texts.
                    if (Exception is CacheFallbackException cfe)
                    {
                        exception = cfe.InnerException;
                    }

                    // Reset first so the vertical margin from an earlier no-records display does
                    // not carry over to a different exception.
                    Layout.Margin = 0;

                    // An ArgumentException thrown while assigning is swallowed, keeping whatever
                    // values were already set.
                    try
                    {
                        if (exception is OfflineException oe)
                        {
                            ErrorIcon = "resource://OrbiterApp.Resources.wifi-off.svg";
                            ErrorTitle = "Looks like we're offline";
                            ErrorMessage = oe.Message;
                        }
                        else if (exception is NoRecordsException ne)
                        {
                            ErrorIcon = ne.IconResourceId;
                            ErrorTitle = ne.Message;
                            ErrorMessage = ne.Details;
                            // 60 units above and below the content, none at the sides.
                            Layout.Margin = new Thickness(0, 60);
                        }
                        else
                        {
                            ErrorIcon = "resource://OrbiterApp.Resources.alert.svg";
                            ErrorTitle = "Uh oh! Something is not working.";
                            ErrorMessage = exception.Message;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }
    }
}
