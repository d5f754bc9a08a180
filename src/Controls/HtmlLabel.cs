/*
 * Shows an HTML string as this label's FormattedText, with tappable link spans. When Html changes,
 * the text is converted with FromHtmlToText, bare URLs and then hashtags are wrapped in anchor
 * tags, and ProcessString splits the result into plain and link sections that become Spans. Every
 * link span shares one tap command that calls TriggerLinkTapped on its owning label. That method
 * raises HashtagTapped for hashtag links, passes maps links to the Launcher and opens anything
 * else in the browser.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using OrbiterApp.Helpers;

namespace OrbiterApp.Controls
{
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(propertyName: "Html",
                                                                                       returnType: typeof(string),
                                                                                       declaringType: typeof(HtmlLabel),
                                                                                       defaultValue: default(string),
                                                                                       propertyChanged: null);

        public static readonly BindableProperty LinkColorProperty = BindableProperty.Create(propertyName: "LinkColor",
                                                                       returnType: typeof(Color),
                                                                       declaringType: typeof(HtmlLabel),
                                                                       defaultValue: Color.Default);

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public Color LinkColor
        {
            get { return (Color)GetValue(LinkColorProperty); }
            set { SetValue(LinkColorProperty, value); }
        }

        /// <summary>
        /// Rebuilds FormattedText only for Html changes. A null Html returns early and leaves the
        /// previous FormattedText in place.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Html))
            {
                if (Html == null)
                {
                    return;
                }

                var rawText = Html.FromHtmlToText();
                // URLs are wrapped before hashtags. A hashtag directly after an anchor's ">" has
                // no leading space or line start, so the hashtag pattern skips it.
                rawText = ConvertUrlsAsLinks(rawText);
                rawText = ConvertHashtagsAsLinks(rawText);

                var formattedString = new FormattedString();

                if (rawText != null)
                {
                    foreach (var section in ProcessString(rawText))
                    {
                        formattedString.Spans.Add(CreateSpan(section));
                    }
                }

                FormattedText = formattedString;
            }
        }

        public event EventHandler HashtagTapped;

        public virtual void TriggerLinkTapped(string url)
        {
            if (url != null)
            {
                if (url.StartsWith("hashtag://"))
                {
                    HashtagTapped?.Invoke(this, new LinkTappedEventArgs
                    {
                        Url = url,
                        Hashtag = url.Replace("hashtag://", "")
                    });
                }
                else if (url.StartsWith("maps://"))
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        url = url.Replace("maps://", "geo:");
                    }
                    Launcher.OpenAsync(url);
                }
                else
                {
                    if (url.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                    {
                        url = "https://" + url;
                    }

                    Browser.OpenAsync(url, new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        PreferredControlColor = (System.Drawing.Color)Configuration.GetResource<Color>("ColorText"),
                    });
                }
            }
        }

        /// <summary>
        /// Sections with an empty or null Link become plain text spans. Link spans get a tap
        /// recognizer and a text colour bound to LinkColor, so later LinkColor changes recolour
        /// links that already exist.
        /// </summary>
        private Span CreateSpan(StringSection section)
        {
            var span = new Span
            {
                Text = section.Text
            };

            if (!string.IsNullOrEmpty(section.Link))
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = _navigationCommand,
                    CommandParameter = Tuple.Create(this, section.Link),
                });

                span.SetBinding(Span.TextColorProperty, new Binding(nameof(LinkColor), source: this));
            }
            return span;
        }

        /// <summary>
        /// The command parameter carries the owning label with the URL, so the command itself holds
        /// no reference to a label.
        /// </summary>
        private ICommand _navigationCommand =
            new Command<Tuple<HtmlLabel, string>>((tuple) =>
            {
                var htmlLabel = tuple.Item1;
                var url = tuple.Item2;

                htmlLabel.TriggerLinkTapped(url);
            });

        /// <summary>
        /// Splits text into alternating plain and anchor sections. For example, 'Hi &lt;a
        /// href="u"&gt;x&lt;/a&gt;!' gives "Hi ", then {Link "u", Text "x"}, then "!". An anchor at
        /// index 0 yields an empty leading plain section.
        /// </summary>
        private IList<StringSection> ProcessString(string rawText)
        {
            var linkMatches = Regex.Matches(rawText, @"(<a.*?>.*?<\/a>)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var returnedSections = new List<StringSection>();
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
            int textIndex = 0;
            foreach (Match linkMatch in linkMatches)
            {
                returnedSections.Add(new StringSection
                {
                    Text = rawText.Substring(textIndex, linkMatch.Index - textIndex),
                });

                textIndex = linkMatch.Index + linkMatch.Length;

                var section = new StringSection
                {
                    Link = Regex.Match(linkMatch.Value, @"<a.+?\s*href\s*=\s*[""\']?([^""\'\s>]+)[""\']?", options)?.Groups[1]?.Value,
                    Text = Regex.Replace(linkMatch.Value, @"<.*?>", string.Empty),
                };
                returnedSections.Add(section);
            }

            if (textIndex < rawText.Length)
            {
                returnedSections.Add(new StringSection
                {
                    Text = rawText.Substring(textIndex),
                });
            }

            return returnedSections;
        }

        private string ConvertHashtagsAsLinks(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s
                .Replace("</p><p>", "\n\n")
                .Replace("<br/>", "\n");

            var regex = @"(?![^<]*>)( |^)(#[a-z][\w_]{3,})";
            var replace = "$1<a href=\"hashtag://$2\">$2</a>";
            try
            {
                var regexObj = new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
                return regexObj.Replace(s, replace);
            }
            catch
            {
                // Any exception from building or applying the pattern returns the string with only
                // the paragraph and break replacements.
                return s;
            }
        }

        private string ConvertUrlsAsLinks(string s)
        {
            if (s == null)
            {
                return s;
            }
            // The trailing lookahead skips URLs inside a tag or already followed by a closing tag,
            // so existing anchor text is not wrapped twice.
            var regex = @"\b((?:https?:\/\/|www\.)\S+)(?![^<]*>|[^<>]*<\/)\b";
            var replace = @"<a href=""$1"">$1</a>";
            var ro = RegexOptions.Compiled | RegexOptions.IgnoreCase;
            var regexObj = new Regex(regex, ro);
            return regexObj.Replace(s, replace);
        }

        public class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
        }
    }

    public class LinkTappedEventArgs : EventArgs
    {
        public string Url { get; set; }
        public string Hashtag { get; set; }
    }
}
