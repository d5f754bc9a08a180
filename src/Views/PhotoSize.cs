/*
 * Photo size options; IconFlex is 0, the default, and Icon60 is 1.
 */
using Refit;
using Xamarin.Forms;

namespace OrbiterApp.Views
{
    public enum PhotoSize
    {
        IconFlex,
        Icon60
    }
}
