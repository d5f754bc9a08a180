/*
 * Extends FlowListView with a header that shows the info panel, the error panel, both stacked, or
 * nothing. It adds helpers that scroll to the first or last item on the main thread, and sizes
 * grid rows from the column count. ShowErrorPanelAsync stores the exception, which is passed on to
 * ErrorPanel, then places the panel in the header and scrolls to the top. HideErrorPanelAsync
 * falls back to the info panel, or to an empty header. Setting FlowColumnCount or a page size
 * change recomputes RowHeight.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

using OrbiterApp.Controls;
using DLToolkit.Forms.Controls;
using OrbiterApp.Interfaces;
using OrbiterApp.Helpers;

namespace OrbiterApp.Controls
{
    public class SmartFlowListView : FlowListView
    {
        public static readonly BindableProperty InfoPanelProperty = BindableProperty.Create("InfoPanel", typeof(View), typeof(SmartFlowListView), default(View), BindingMode.TwoWay);

        public View InfoPanel { get { return (View)GetValue(InfoPanelProperty); } set { SetValue(InfoPanelProperty, value); } }

        public SmartFlowListView() : base(ListViewCachingStrategy.RecycleElement)
        {
        }

        /// <summary>
        /// Hides the base property so that setting it also recomputes RowHeight; assignments made
        /// through the base type skip that step.
        /// </summary>
        public new int? FlowColumnCount
        {
            get
            {
                return (int?)GetValue(FlowColumnCountProperty);
            }
            set
            {
                SetValue(FlowColumnCountProperty, value);
                UpdateRowHeightToGrid();
            }
        }

        public SmartFlowListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }

        // https://stackoverflow.com/questions/1620104/scrollto-solution-for-listview-in-android
        public void ScrollToFirst(object sender, EventArgs e)
        {
            ScrollToFirst();
        }

        public void ScrollToFirst(ScrollToPosition scrollToPosition = ScrollToPosition.Start, bool animated = true)
        {
            if (ItemsSource == null) {
                return;
            }
            // The item is picked on the calling thread, while the scroll is queued to the main
            // thread. Animation is always off on Android.
            var firstItem = ItemsSource.Cast<object>().FirstOrDefault();
            Device.BeginInvokeOnMainThread(() =>
            {
                ScrollTo(firstItem, scrollToPosition, animated && Device.RuntimePlatform != Device.Android);
            });
        }

        public void ScrollToLast(bool animated = true)
        {
            if (ItemsSource == null)
            {
                return;
            }
            var lastItem = ItemsSource.Cast<object>().LastOrDefault();
            Device.BeginInvokeOnMainThread(() =>
            {
                ScrollTo(lastItem, ScrollToPosition.End, animated && Device.RuntimePlatform != Device.Android);
            });
        }

        // Was the only way to fix this
        public void HideSpinners()
        {
            // Both spinner flags are cleared together on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                FlowIsLoadingInfinite = false;
                IsRefreshing = false;
            });
        }

        public void SetFlowColumnCount(int columnCount)
        {
            // If possible, set the rowHeight to match the screen size
            FlowColumnCount = columnCount;
        }

        private Exception _fetchException = null;
        /// <summary>
        /// The setter raises a property change, swallowing any exception from handlers, and then
        /// hands the exception to ErrorPanel.
        /// </summary>
        public Exception FetchException { get {  return _fetchException;  } set {
                _fetchException = value;
                try {
                    OnPropertyChanged(nameof(FetchException));
                }
                catch
                {

                }
                ErrorPanel.Exception = value;
            } }

        /// <summary>
        /// A single instance reused for every error; it is moved between header layouts, never
        /// recreated.
        /// </summary>
        public ErrorView ErrorPanel { get; } = new ErrorView();

        public async Task ShowHeaderAsync(PanelType panelType, bool keepInfoPanel = true)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                try { 
                    // A view sits in one layout at a time, so the panels leave the stack built for
                    // an earlier error, or the header, before they are placed again.
                    if (Header is StackLayout shown && shown.Children.Contains(ErrorPanel))
                        shown.Children.Clear();
                    switch (panelType)
                    {
                        // This was implemented to allow the info panel to be Updated while the error panel was displayed
                        case PanelType.InfoPanel:
                            Header = InfoPanel;
                            break;
                        case PanelType.ErrorPanel:
                            // With an info panel and keepInfoPanel, both go into a new vertical
                            // stack, info above error. Header is nulled first so the info panel,
                            // which may be the current header, is released before it is added to
                            // the stack.
                            if (InfoPanel != null && keepInfoPanel) {
                                Header = null;
                                var stack = new StackLayout { Orientation = StackOrientation.Vertical };
                                stack.Children.Add(InfoPanel);
                                stack.Children.Add(ErrorPanel);
                                Header = stack;
                            }                        
                            else {
                                Header = ErrorPanel;
                            }
                            break;
                        // PanelType.None, and any other value, clears the header.
                        default:
                            Header = null;
                            break;
                    }
                }
                catch
                {
                }
            });
        }

        public async Task ShowErrorPanelAsync(Exception fetchException, bool keepInfoPanel = true)
        {
            FetchException = fetchException;
            await ShowHeaderAsync(PanelType.ErrorPanel, keepInfoPanel);
            // The header is not a list item; scrolling to the first row at the start brings the list
            // back to its top, where the header is.
            ScrollToFirst(ScrollToPosition.Start, false);
        }

        public async Task HideErrorPanelAsync()
        {
            // Hiding the error keeps the info panel visible when one is set.
            if (InfoPanel != null) {
                await ShowHeaderAsync(PanelType.InfoPanel);
            }
            else {
                await ShowHeaderAsync(PanelType.None);
            }            
        }

        public void OnPageSizeChanged(object sender, EventArgs e)
        {
            UpdateRowHeightToGrid(true);
        }

        void UpdateRowHeightToGrid(bool screenOrientationIsChanged = false)
        {
            // Skipped until the list has a width and a positive column count; a null count
            // compares as false.
            if (Width > 0 && FlowColumnCount > 0)
            {
                // Example: a width of 380 on iOS with 3 columns gives (380 - 20) / 3 = 120 as the
                // row height, with the fraction truncated. Android has no inset.
                int widthInset = Device.RuntimePlatform == Device.iOS ? 20 : 0;
                RowHeight = (int)((Width - widthInset) / (double)FlowColumnCount);
                // reload gallery - this fixes the half image bug on orientation change
                if (screenOrientationIsChanged && Device.RuntimePlatform == Device.iOS)
                {
                    ForceReload();
                }
            }
        }
    }
}
