/*
 * Formats UTC timestamps as short display labels for lists and conversations. Simplify chooses the
 * label from the age of the date, and HumanizeToTiny shortens Humanizer's English phrase into a
 * compact form.
 */
using System;
using System.Globalization;

using Humanizer;

namespace OrbiterApp.Helpers
{
    public static class DateTimeExtensions
    {
        public static string Simplify(this DateTime date)
        {
            // The date is taken as UTC, since it is compared with DateTime.UtcNow.
            TimeSpan diff = DateTime.UtcNow.Subtract(date);

            // Under a day shows the local time in lower case, under a week the weekday, under 366
            // days month and day, and older dates the short date.
            if (diff.TotalHours < 24)
                return date.ToLocalTime().ToShortTimeString().ToLower();
            if (diff.TotalDays < 7)
                return date.ToLocalTime().ToString("ddd");
            if (diff.TotalDays < 366)
                return date.ToLocalTime().ToString("MMM d");
            return date.ToLocalTime().ToShortDateString();
        }

        public static string HumanizeToTiny(this DateTime date, bool noSeconds = false)
        {
            var culture = new CultureInfo("en-US");

            var humanized = date.Humanize(culture: culture);

            // "2 hours ago" becomes "2 hours", then "2h_s", then "2h"; "a minute ago" becomes
            // "1m", and "yesterday" becomes "1d".
            var result = humanized.Replace("a ", "1 ").Replace("an ", "1 ").Replace("one ", "1 ")
                            .Replace(" ago", "")
                            .Replace(" second", "s_")
                            .Replace(" minute", "m_")
                            .Replace(" hour", "h_")
                            .Replace(" day", "d_")
                            .Replace(" month", "mo_")
                            .Replace(" year", "y_")
                            .Replace("_s", "")
                            .Replace("_", "")
                            .Replace("yesterday", "1d");

            if (noSeconds && result.EndsWith("s", StringComparison.InvariantCultureIgnoreCase)) return null;

            return result;
        }
    }
}
