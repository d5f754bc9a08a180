/*
 * Platform theming hook: reads OS dark mode as a nullable bool, toggles the status bar and applies
 * colors.
 */
namespace OrbiterApp.Interfaces
{
    public interface IThemingProvider
    {
        bool? IsOsDarkModeEnabled();
        void HideStatusBar();
        void ShowStatusBar();
        void ApplyThemeColors(Xamarin.Forms.Color primary, Xamarin.Forms.Color accent, bool darkMode);

    }
}
