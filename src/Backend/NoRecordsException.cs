using System;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// An empty list: Message is the title of the empty state, Details the line below it.
    /// </summary>
    public class NoRecordsException : Exception
    {
        public string Details { get; set; }
        public IconResource Icon { get; set; }

        /// <summary>
        /// The svg of the icon, e.g. IconResource.FolderSearch gives
        /// "resource://OrbiterApp.Resources.icon-foldersearch.svg".
        /// </summary>
        public string IconResourceId => $"resource://OrbiterApp.Resources.icon-{Icon.ToString().ToLowerInvariant()}.svg";

        public NoRecordsException(string title) : base(title)
        {
        }

        public NoRecordsException(string title, string details, IconResource icon) : base(title)
        {
            Details = details;
            Icon = icon;
        }
    }
}
