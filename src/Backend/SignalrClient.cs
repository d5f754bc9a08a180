/*
 * Keeps one hub connection, built on the first Start with the account's token as a Basic
 * Authorization header and with automatic reconnect. Four hub methods are relayed through
 * MessagingCenter on the main thread, each under its own name. Connection events and Start's own
 * attempt all go through SetState, which recomputes the three bound properties on the main thread
 * and raises their change notifications.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using OrbiterApp.Helpers;
using OrbiterApp.Models;
using Xamarin.Forms;

namespace OrbiterApp.Backend
{
    /// <summary>
    /// The live connection to the community's hub at "signalr" under the site root. What the hub
    /// sends is passed on through MessagingCenter with the sender "signalr". ConnectionStatusView
    /// binds to the state: the banner is hidden while connected.
    /// </summary>
    public class SignalrClient : BasePropertyNotify
    {
        readonly Uri siteRoot;
        HubConnection connection;

        public string ManagedConnectionState { get; private set; }
        public bool IsVisible { get; private set; }
        public Color ConnectionColor { get; private set; }

        public SignalrClient(Uri siteRoot)
        {
            this.siteRoot = siteRoot;
            SetState(HubConnectionState.Disconnected);
        }

        public void Start()
        {
            if (connection == null)
            {
                var accountService = (Application.Current as App).AccountService;
                connection = new HubConnectionBuilder()
                    .WithUrl(new Uri(siteRoot, "signalr"), options =>
                        options.Headers["Authorization"] = new AuthenticationHeaderValue("Basic", accountService.AuthToken).ToString())
                    .WithAutomaticReconnect()
                    .Build();

                // These sit inside the null check, so repeated Start calls never register the same
                // handlers twice.
                Forward<int>("UpdateMessagesBadge");
                Forward<int>("UpdateAlertsBadge");
                Forward<int>("UpdateAlerts");
                Forward<int?>("UpdateConvo");

                // If automatic reconnect gives up, Closed sets Disconnected, and a later Start can
                // then try again.
                connection.Reconnecting += e => SetState(HubConnectionState.Reconnecting);
                connection.Reconnected += id => SetState(HubConnectionState.Connected);
                connection.Closed += e => SetState(HubConnectionState.Disconnected);
            }

            Task.Run(async () =>
            {
                // Returns early unless the connection is Disconnected, for example while it is
                // Connected or Reconnecting.
                if (connection.State != HubConnectionState.Disconnected)
                    return;
                await SetState(HubConnectionState.Connecting);
                try
                {
                    // A failed start is swallowed, and the state read just after decides what the
                    // banner shows.
                    await connection.StartAsync();
                }
                catch (Exception) { }
                await SetState(connection.State);
            });
        }

        public void Abort()
        {
            // The stop is not awaited, and nothing happens before the first Start.
            connection?.StopAsync();
        }

        void Forward<T>(string name)
        {
            // Hub handlers run off the main thread, so the send is posted there; subscribers must
            // use sender type string and argument type T, for example int? for UpdateConvo.
            connection.On<T>(name, value =>
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<string, T>("signalr", name, value)));
        }

        Task SetState(HubConnectionState state)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Reconnecting and Connecting both read "Connecting...".
                ManagedConnectionState = state == HubConnectionState.Connected ? "Connected" : state == HubConnectionState.Disconnected ? "Disconnected" : "Connecting...";
                IsVisible = state != HubConnectionState.Connected;
                ConnectionColor = Configuration.GetResource(state == HubConnectionState.Disconnected ? "ColorDisconnected" : "ColorWarning", Color.Gray);
                OnPropertyChanged(nameof(ManagedConnectionState));
                OnPropertyChanged(nameof(IsVisible));
                OnPropertyChanged(nameof(ConnectionColor));
            });
            // Completes at once, before the posted update runs, so awaiting SetState does not wait
            // for the properties to change.
            return Task.CompletedTask;
        }
    }
}
