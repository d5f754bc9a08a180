/*
 * Adds two events to a tabbed page and public methods that raise them. It also gives outside code
 * a way to trigger the page-changed hook.
 */
using System;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class BottomBarPage : TabbedPage
    {
        public event EventHandler OnHideBottomBar;

        public event EventHandler OnShowBottomBar;

        public BottomBarPage()
            : base()
        {
        }

        /// <summary>
        /// Makes the protected OnCurrentPageChanged callable from outside the page.
        /// </summary>
        public void RaiseCurrentPageChanged()
        {
            OnCurrentPageChanged();
        }

        public void HideBottomBarOnAndroid()
        {
            // The null-conditional call means nothing happens when no handler is subscribed.
            OnHideBottomBar?.Invoke(this, new EventArgs());
        }

        public void ShowBottomBarOnAndroid()
        {
            OnShowBottomBar?.Invoke(this, new EventArgs());
        }
    }
}
