/*
 * Platform hook for dismissing the keyboard and reading a chrome height.
 */
namespace OrbiterApp.Interfaces
{
    public interface IKeyboardProvider
    {
        void HideKeyboard();
        double ChromeHeight { get; }

    }
}
