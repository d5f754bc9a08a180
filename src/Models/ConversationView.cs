/*
 * Conversation view whose Items are read from the JSON key "ConversationItems", plus a MessageId.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    public class ConversationView : BaseView
    {
        [JsonProperty(PropertyName = "ConversationItems")]
        public List<ConversationItem> Items { get; set; }

        public int MessageId { get; set; }
    }
}
