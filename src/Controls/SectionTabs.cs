/*
 * Builds a horizontally scrolling row of text tabs from the comma-separated Sections string and
 * keeps each tab's highlight and badge text in step with ActiveSection and Badges. Setting
 * Sections replaces the whole content with one label-and-underline stack per name. Both views
 * carry the section name in StyleId, which the later passes use to find them. Tapping a tab sets
 * ActiveSection. The changing hook stores the old value so the changed hook can raise
 * ActiveSectionChanged with both names. Sections must be set before ActiveSection or Badges,
 * because those handlers cast the content built by the Sections pass.
 */
using System;
using System.Linq;
using OrbiterApp.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public class SectionTabs : ContentView
    {
        public static readonly BindableProperty IsInlineProperty = BindableProperty.Create(nameof(IsInline), typeof(bool), typeof(SectionTabs), false);
        public static readonly BindableProperty IsActiveTextBoldProperty = BindableProperty.Create(nameof(IsActiveTextBold), typeof(bool), typeof(SectionTabs), false);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SectionTabs), Color.Default);
        public static readonly BindableProperty ActiveTextColorProperty = BindableProperty.Create(nameof(ActiveTextColor), typeof(Color), typeof(SectionTabs), Color.Default);
        public static readonly BindableProperty ActiveColorProperty = BindableProperty.Create(nameof(ActiveColor), typeof(Color), typeof(SectionTabs), Color.Default);
        public static readonly BindableProperty SectionsProperty = BindableProperty.Create(nameof(Sections), typeof(string), typeof(SectionTabs));
        public static readonly BindableProperty BadgesProperty = BindableProperty.Create(nameof(Badges), typeof(string), typeof(SectionTabs));
        public static readonly BindableProperty NoFocusSectionsProperty = BindableProperty.Create(nameof(NoFocusSections), typeof(string), typeof(SectionTabs));
        public static readonly BindableProperty ActiveSectionProperty = BindableProperty.Create(nameof(ActiveSection), typeof(string), typeof(SectionTabs));

        /// <summary>
        /// Captured in OnPropertyChanging just before ActiveSection changes. It is null on the
        /// first assignment, which suppresses the event for the initial value.
        /// </summary>
        private string previousActiveSection;

        /// <summary>
        /// Raised with ActiveSectionChangedEventArgs as the EventArgs, so handlers cast e to read
        /// the section names.
        /// </summary>
        public event EventHandler ActiveSectionChanged;

        public bool IsInline
        {
            get => (bool)GetValue(IsInlineProperty);
            set => SetValue(IsInlineProperty, value);
        }

        public bool IsActiveTextBold
        {
            get => (bool)GetValue(IsActiveTextBoldProperty);
            set => SetValue(IsActiveTextBoldProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color ActiveTextColor
        {
            get => (Color)GetValue(ActiveTextColorProperty);
            set => SetValue(ActiveTextColorProperty, value);
        }

        public Color ActiveColor
        {
            get => (Color)GetValue(ActiveColorProperty);
            set => SetValue(ActiveColorProperty, value);
        }

        public string Sections
        {
            get => (string)GetValue(SectionsProperty);
            set => SetValue(SectionsProperty, value);
        }

        public string Badges
        {
            get => (string)GetValue(BadgesProperty);
            set => SetValue(BadgesProperty, value);
        }

        public string NoFocusSections
        {
            get => (string)GetValue(NoFocusSectionsProperty);
            set => SetValue(NoFocusSectionsProperty, value);
        }

        public string ActiveSection
        {
            get => (string)GetValue(ActiveSectionProperty);
            set => SetValue(ActiveSectionProperty, value);
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            if (propertyName == nameof(ActiveSection))
            {
                this.previousActiveSection = ActiveSection;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Sections))
            {
                // Names are not trimmed, so "A, B" yields " B" with a leading space, and
                // ActiveSection and NoFocusSections entries must match exactly. Rebuilding drops
                // any highlight and badge text until ActiveSection or Badges change again.
                var sections = Sections.Split(',').ToList();

                var displayFillsWidth = sections.Count <= 3;
                // Width in device-independent units; for example, 1080 px at density 3 gives 360,
                // which counts as small.
                var smallDevice = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density < 370;
                var isAndroid = Device.RuntimePlatform == Device.Android;
                // Three or fewer tabs on a wider screen get 34 units of spacing, split 17 on each
                // side of each tab; otherwise they get 18, split 9 and 9.
                var sectionPadding = displayFillsWidth && !smallDevice ? 34 : 18;

                // Up to three tabs sit at the start on Android or centred elsewhere. More tabs
                // fill the width and scroll, and the 9-unit left inset plus the first tab's own 9
                // gives 18, matching the gap between neighbouring tabs.
                var sectionsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = displayFillsWidth ? (isAndroid ? LayoutOptions.Start : LayoutOptions.Center) : LayoutOptions.FillAndExpand,
                    Padding = new Thickness(displayFillsWidth ? 0 : sectionPadding / 2, 0, 0, 0)
                };

                foreach (var section in sections)
                {
                    var underline = new BoxView
                    {
                        StyleId = section,
                        BackgroundColor = ActiveColor,
                        IsVisible = false,
                        HeightRequest = 4
                    };

                    // IsInline and ActiveColor are read only here, when Sections is set, so
                    // changing them later does not reach existing tabs; TextColor is read again on
                    // every highlight pass.
                    var label = new Label()
                    {
                        StyleId = section,
                        Text = section,
                        FontSize = Configuration.GetResource<double>(IsInline && smallDevice ? "TextSizeSmall" : "TextSizeBody", 14d),
                        TextColor = TextColor,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = IsInline ? TextAlignment.Center : TextAlignment.Start,
                        Margin = new Thickness(6, 0, 6, 0)
                    };

                    var sectionStack = new StackLayout()
                    {
                        Padding = new Thickness(sectionPadding / 2, 0, sectionPadding / 2, 0),
                        Spacing = IsInline ? 4 : 6
                    };

                    sectionStack.Children.Add(label);
                    sectionStack.Children.Add(underline);

                    var tap = new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // StyleId keeps the bare section name even after Badges rewrites the
                            // label text, so a tap always reports the name from Sections.
                            OnSectionTap(label.StyleId);
                        })
                    };

                    sectionStack.GestureRecognizers.Add(tap);

                    sectionsLayout.Children.Add(sectionStack);
                }

                // The highlight and badge handlers cast Content back to ScrollView and its content
                // to StackLayout, so the content must keep this shape.
                Content = new SmartScrollView
                {
                    ScrollToTop = false,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    Orientation = ScrollOrientation.Horizontal,
                    Content = sectionsLayout
                };
            }
            else if (propertyName == nameof(ActiveSection))
            {
                // Skipped on the first assignment, when there is no earlier section to report.
                if (this.previousActiveSection != null)
                {
                    OnActiveSectionChanged(new ActiveSectionChangedEventArgs
                    {
                        ActiveSection = ActiveSection,
                        PreviousSection = this.previousActiveSection,
                        PreviousSectionIsNoFocus = NoFocusSections?.Split(',')?.Any(a => a == this.previousActiveSection) == true,
                    });
                }

                // A no-focus section still becomes ActiveSection and raises the event but leaves
                // the previous tab highlighted. The next change then reports it as PreviousSection
                // with PreviousSectionIsNoFocus true.
                if (NoFocusSections?.Split(',')?.Contains(ActiveSection) == true)
                {
                    // No Focus
                    return;
                }

                // Each row child is one section stack holding a label and an underline. Matching
                // by StyleId lights every tab named ActiveSection and resets all the others.
                foreach (var section in ((StackLayout)((ScrollView)Content).Content).Children)
                {
                    foreach (var child in ((StackLayout)section).Children)
                    {
                        if (child is Label label)
                        {
                            if (label.StyleId == ActiveSection)
                            {
                                label.TextColor = ActiveTextColor;

                                // When IsActiveTextBold is false, the font weight is never
                                // touched.
                                if (IsActiveTextBold)
                                {
                                    label.FontAttributes = FontAttributes.Bold;
                                }
                            }
                            else
                            {
                                label.TextColor = TextColor;

                                if (IsActiveTextBold)
                                {
                                    label.FontAttributes = FontAttributes.None;
                                }
                            }
                        } 
                        else if (child is BoxView underline)
                        {
                            if (underline.StyleId == ActiveSection)
                            {
                                underline.IsVisible = true;
                            }
                            else
                            {
                                underline.IsVisible = false;
                            }
                        }
                    }
                }
            }
            else if (propertyName == nameof(Badges))
            {
                // No badges at all leave the labels as they are; an empty string clears earlier
                // badge text.
                if (Badges == null)
                {
                    return;
                }

                var badges = Badges.Split(',').ToList();
                var sections = (StackLayout)((ScrollView)Content).Content;
                var index = 0;

                foreach (var section in sections.Children)
                {
                    foreach (var child in ((StackLayout)section).Children)
                    {
                        if (child is Label label)
                        {
                            // Badges match tabs by position; a missing, empty or "0" entry shows the
                            // plain section name, e.g. "2,,0" only marks the first tab.
                            if (index < badges.Count && badges[index].Length > 0 && badges[index] != "0")
                            {
                                label.Text = $"{label.StyleId} ({badges[index]})";
                            }
                            else
                            {
                                label.Text = label.StyleId;
                            }

                            // Only labels advance the index, and each stack holds one label, so
                            // the index equals the tab's position.
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override point for subclasses; the base raises ActiveSectionChanged with this control as
        /// the sender.
        /// </summary>
        protected virtual void  OnActiveSectionChanged(ActiveSectionChangedEventArgs e)
        {
            ActiveSectionChanged?.Invoke(this, e);
        }

        void OnSectionTap(string newActiveSection)
        {
            ActiveSection = newActiveSection;
        }

        /// <summary>
        /// Carries both names so handlers can tell which tab a switch came from.
        /// </summary>
        public class ActiveSectionChangedEventArgs : EventArgs
        {
            public string ActiveSection { get; set; }

            public string PreviousSection { get; set; }

            /// <summary>
            /// True when PreviousSection is listed in NoFocusSections, meaning that tab never
            /// received the highlight.
            /// </summary>
            public bool PreviousSectionIsNoFocus { get; set; }
        }
    }
}
