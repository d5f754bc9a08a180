/*
 * One message in a conversation, deserialized from JSON. IsFromMe drives every [JsonIgnore] bubble
 * property, and a non-null PhotoThumbnailUrl makes the item a photo rather than text.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using OrbiterApp.Helpers;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class ConversationItem
    {
        public int Id { get; set; }
        public DateTime DateCreated { get; set; }
        public string Text { get; set; }
        public bool IsFromMe { get; set; }

        public string PhotoThumbnailUrl { get; set; }
        public string PhotoFullSizeUrl { get; set; }

        [JsonIgnore]
        public bool IsNotFromMe => !IsFromMe;

        [JsonIgnore]
        public bool IsPhoto => PhotoThumbnailUrl != null;

        [JsonIgnore]
        public bool IsText => !IsPhoto;

        [JsonIgnore]
        public string DateCreatedAsAgo => DateCreated.HumanizeToTiny();

        // *** bubble factors

        [JsonIgnore]
        public Thickness BubbleMargin => new Thickness(IsFromMe ? 70 : 0, 0, IsFromMe ? 0 : 50, 0);

        [JsonIgnore]
        public LayoutOptions BubbleLayoutOption => IsFromMe ? LayoutOptions.End : LayoutOptions.Start;

        /// <summary>
        /// Colours are looked up by resource key through Configuration.GetResource, with a colour
        /// passed alongside each key.
        /// </summary>
        [JsonIgnore]
        public Color BubbleBackgroundColor => IsFromMe ? Configuration.GetResource("ColorAccent", Color.Gray) : Configuration.GetResource("ColorBubble", Color.Gray);

        [JsonIgnore]
        public Color BubbleTextColor => IsFromMe ? Configuration.GetResource("ColorOverPrimary", Color.White) : Configuration.GetResource("ColorText", Color.Black);

        [JsonIgnore]
        public Color BubbleLinkColor => IsFromMe ? Configuration.GetResource("ColorOverPrimary", Color.White) : Configuration.GetResource("ColorAccent", Color.Black);
    }
}
