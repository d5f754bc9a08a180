/*
 * Community stats and links. Only the two member counts raise PropertyChanged, so reassigning a
 * URL property after binding won't refresh the UI.
 */
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class CommunityInfo : BasePropertyNotify
    {
        private int? _membersTotal;
        private int? _membersOnline;

        public int? MembersTotal { get => _membersTotal; set { _membersTotal = value; OnPropertyChanged(); } }
        public int? MembersOnline { get => _membersOnline; set { _membersOnline = value; OnPropertyChanged(); } }

        public string MerchandiseUrl { get; set; }
        public string FacebookUrl { get; set; }
        public string InstagramUrl { get; set; }
        public string TwitterUrl { get; set; }
    }
}
