/*
 * Shows the app's SignalR client state by binding the view's XAML content to that shared client
 * after loading the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Fragments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionStatusView : ContentView
    {
        public ConnectionStatusView()
        {
            InitializeComponent();
            Content.BindingContext = (App.Current as OrbiterApp.App).SignalrClient;
        }
    }
}
