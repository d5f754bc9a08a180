/*
 * Wraps one member-list response, where the JSON "MembersBasic" array fills Items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OrbiterApp.Models
{
    public class MembersView : BaseView
    {
        public bool? IsMyTypeFiltered { get; set; } = null;

        [JsonProperty(PropertyName = "MembersBasic")]
        public List<Member> Items { get; set; }
    }
}
