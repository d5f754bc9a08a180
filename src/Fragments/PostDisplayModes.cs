/*
 * Post display modes, valued 0 to 2 in declaration order.
 */
namespace OrbiterApp.Fragments
{
    public enum PostDisplayModes 
    {
        InNewsfeed,
        WithActionButtons,
        Minimal
    }

}
