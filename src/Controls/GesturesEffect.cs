/*
 * Routes to the platform effect registered as "OrbiterApp.GesturesEffect". InvokeTapped and
 * InvokeLongPressed raise the matching events, with the given element as sender, only when there
 * are subscribers.
 */
using System;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class GesturesEffect : RoutingEffect
    {
        public PlatformChoice OnPlatform { get; set; }
        public event EventHandler Tapped;
        public event EventHandler LongPressed;

        public GesturesEffect() : base("OrbiterApp.GesturesEffect")
        {
        }

        public void InvokeTapped(BindableObject sender)
        {
            Tapped?.Invoke(sender, EventArgs.Empty);
        }

        public void InvokeLongPressed(BindableObject sender)
        {
            LongPressed?.Invoke(sender, EventArgs.Empty);
        }
    }
}
