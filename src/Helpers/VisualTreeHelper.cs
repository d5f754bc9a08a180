/*
 * Finds the nearest element of a given type by walking up the Xamarin.Forms parent chain.
 */
using Xamarin.Forms;

namespace OrbiterApp.Helpers
{
    public static class VisualTreeHelper
    {
        public static T GetParent<T>(this Element element) where T : Element
        {
            // The element itself counts as a match before its parents are checked.
            if (element is T)
            {
                return element as T;
            }

            if (element.Parent != null)
            {
                return GetParent<T>(element.Parent);
            }

            return null;
        }
    }
}
