using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OrbiterApp.Models;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// Plain HTTP calls outside the community servers.
    /// </summary>
    public static class HttpClients
    {
        public const string NoticesAddress = "https://notices.gardarex.example/";

        static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The notices of a community code ("gardarex" for the app as a whole).
        /// </summary>
        public static async Task<IEnumerable<Notice>> GetNotices(string communityCode)
        {
            var json = await Client.GetStringAsync($"{NoticesAddress}notices/{communityCode}.json");
            return JsonConvert.DeserializeObject<List<Notice>>(json);
        }
    }
}
