using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using OrbiterApp.Helpers;

namespace OrbiterApp.Controls
{
    /// <summary>
    /// Search bar colored from app resources; the colors are applied once at construction.
    /// </summary>
    public class SmartSearchBar : SearchBar
    {
        public SmartSearchBar()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // I assume color is the same everywhere
                if (DeviceInfo.Version.Major < 13)
                {
                    BackgroundColor = Configuration.GetResource<Color>("ColorPrimary");
                    CancelButtonColor = Configuration.GetResource<Color>("ColorPrimaryDark");
                }
                else
                {
                    // This is very similar to the backgroundcolor (not sure what it is in Xamarin)
                    CancelButtonColor = Configuration.GetResource<Color>("ColorTextGray");
                }
            }
            else
            {
                PlaceholderColor = Configuration.GetResource<Color>("ColorTextGray");
                TextColor = Configuration.GetResource<Color>("ColorText");
                // Was ColorEntryBackground but this make more sense
                BackgroundColor = Configuration.GetResource<Color>("ColorEditorBackground");
                CancelButtonColor = Configuration.GetResource<Color>("ColorPrimary");
            }
        }
    }
}
