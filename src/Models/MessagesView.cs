/*
 * Wraps one message-list response, where the JSON "MessageList" array fills Items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    public class MessagesView : BaseView
    {
        #region Properties

        [JsonProperty(PropertyName = "MessageList")]
        public List<Message> Items { get; set; }


        #endregion
    }
}
