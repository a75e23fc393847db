/*
 * Holds one app-wide SignalR connection to the hub named UbicacionesHub and republishes each
 * CambioUbicacion message as the static OnCambioUbicacion event, with a null sender. Start builds
 * the connection only when none exists, using Settings.SignalrUri and the current Settings.Token.
 * A token change therefore only takes effect after Stop and Start.
 */
using Microsoft.AspNet.SignalR.Client;
using Plugin.Badge.Abstractions;
using BraleDex.Entities;
using BraleDex.Helpers;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Hubs
{
    public static class UbicacionesHub
    {
        static HubConnection _hubConnection;
        static IHubProxy _hubProxy;
        /// <summary>
        /// Starting with an empty delegate means raising the event needs no null check when nobody
        /// has subscribed.
        /// </summary>
        public static event EventHandler<CambioUbicacionEventArgs> OnCambioUbicacion = delegate { };

        /// <summary>
        /// async void: callers cannot await the connection; a failed start is caught here.
        /// </summary>
        public static async void Start()
        {
            if(_hubConnection == null)
            {
                _hubConnection = new HubConnection(Settings.SignalrUri);
                _hubConnection.Headers.Add("Authorization", $"Bearer {Settings.Token}");
                _hubProxy = _hubConnection.CreateHubProxy("UbicacionesHub");
                // The proxy and its handler are set up before Start, because the SignalR client
                // needs its hubs known when the connection starts.
                _hubProxy.On<UbicacionTransporte>("CambioUbicacion", (UbicacionTransporte mensaje) =>
                {
                    OnCambioUbicacion(null, new CambioUbicacionEventArgs(mensaje));
                });
                try
                {
                    await _hubConnection.Start();
                }
                catch (Exception)
                {
                    // No connection is kept, so the next Start builds a new one.
                    _hubConnection = null;
                    _hubProxy = null;
                }
            }
        }

        public static async void Stop()
        {
            if(_hubConnection != null)
            {
                _hubConnection.Stop();
                _hubConnection = null;
                _hubProxy = null;
            }
        }
    }
}
