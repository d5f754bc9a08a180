using System;
using System.Net.Http;
using Refit;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// The REST client of the community the app talks to; Init replaces it when the community
    /// changes. Every request goes through AuthenticatedHttpClientHandler for its credentials.
    /// </summary>
    public static class RestClients
    {
        public static IOrbiterApi Api { get; private set; }
        public static string CommunityName { get; private set; }

        public static void Init(Uri apiBase, string communityName)
        {
            var httpClient = new HttpClient(new AuthenticatedHttpClientHandler()) { BaseAddress = apiBase };
            Api = RestService.For<IOrbiterApi>(httpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            CommunityName = communityName;
        }
    }
}
