/*
 * Comment list view whose Items are read from the JSON key "CommentItems".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace OrbiterApp.Models
{
    public class CommentsView : BaseView
    {
        [JsonProperty(PropertyName = "CommentItems")]
        public List<Comment> Items { get; set; }
    }
}
