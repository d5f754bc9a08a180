/*
 * Extends TableView with an attached SectionFooter text, two bindable flags for hiding empty cells
 * and disabling selection, and three request methods. ScrollToTop, ReloadRows and FixLayout do no
 * work themselves. Each raises its event for subscribers to act on, and with no subscriber nothing
 * happens.
 */
using System;
using Xamarin.Forms;
using OrbiterApp.Helpers;

namespace OrbiterApp.Controls
{
    public class SmartTableView : TableView
    {
        /// <summary>
        /// It is attached, so any bindable object, such as a section, can carry its own footer
        /// text. An unset footer reads as an empty string.
        /// </summary>
        public static readonly BindableProperty SectionFooterProperty =
            BindableProperty.CreateAttached("SectionFooter", typeof(string), typeof(SmartTableView), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty HideEmptyCellsProperty =
            BindableProperty.Create(nameof(HideEmptyCells), typeof(bool), typeof(SmartViewCell),
                default(bool), BindingMode.TwoWay);

        public static readonly BindableProperty IsSelectionDisabledProperty =
            BindableProperty.Create(nameof(IsSelectionDisabled), typeof(bool), typeof(SmartViewCell),
                default(bool), BindingMode.TwoWay);

        public static string GetSectionFooter(BindableObject view)
        {
            return (string)view.GetValue(SectionFooterProperty);
        }

        public static void SetSectionFooter(BindableObject view, string value)
        {
            view.SetValue(SectionFooterProperty, value);
        }

        public event EventHandler<EventArgs> ScrollToTopRequested;

        public void ScrollToTop()
        {
            ScrollToTopRequested?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Has an event-handler signature so it can be wired straight to another event; its
        /// arguments are ignored.
        /// </summary>
        public void ScrollToTop(object sender, EventArgs e)
        {
            ScrollToTop();
        }

        public event EventHandler<EventArgs> ReloadRowsRequested;
        public void ReloadRows()
        {
            ReloadRowsRequested?.Invoke(this, new EventArgs());
        }

        public event EventHandler<EventArgs> FixLayoutRequested;

        public void FixLayout()
        {
            FixLayoutRequested?.Invoke(this, new EventArgs());
        }
        
        public bool HideEmptyCells { get { return (bool)GetValue(HideEmptyCellsProperty); } set { SetValue(HideEmptyCellsProperty, value); } }

        public bool IsSelectionDisabled { get { return (bool)GetValue(IsSelectionDisabledProperty); } set { SetValue(IsSelectionDisabledProperty, value); } }
    }
}
