/*
 * Rewrites the credential on outgoing HTTP requests. Any request that already has an Authorization
 * header gets it rebuilt with the same scheme and the current token from the app's account
 * service, which is read at send time. Requests without that header pass through unchanged.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using OrbiterApp.Helpers;

namespace OrbiterApp.Backend
{
    public class AuthenticatedHttpClientHandler : HttpClientHandler
    {
        /// <summary>
        /// Resolved once, when the handler is created. The running Application must already be the
        /// App, or this line throws.
        /// </summary>
        AccountService AccountService { get; set; } = (Xamarin.Forms.Application.Current as App).AccountService;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var authHeader = request.Headers.Authorization;
            if (authHeader != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(authHeader.Scheme, AccountService.AuthToken);
            }

            // IMPORTANT: if you don't use "ConfigureAwait(false)" you'll joyfully deadlock
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
