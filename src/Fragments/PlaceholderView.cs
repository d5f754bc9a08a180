using Xamarin.Forms;

namespace OrbiterApp.Fragments
{
    /// <summary>
    /// The empty view of a list: it shows nothing, the list's error panel tells why.
    /// </summary>
    public class PlaceholderView : ContentView
    {
    }
}
