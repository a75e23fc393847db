// Stand-in for the Xamarin.Firebase.Iid, Xamarin.Firebase.Messaging and Xamarin.Azure.NotificationHubs
// bindings, and for the Android part of Xamarin.Forms.GoogleMaps. Firebase here is the stand-in
// device: it hands out a token per install run and delivers the data messages the device's `push`
// command sends. The notification hub keeps its registrations in memory. The map's reverse geocoder
// asks the server stand-in's places/geocode at the app's server address (BRALEDEX_SERVER).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        static readonly HttpClient s_http = new HttpClient();

        public static void Init(Activity activity, Bundle bundle)
        {
            Forms.GoogleMaps.Geocoder.AddressesForPosition = AddressesAsync;
        }

        /// <summary>
        /// The addresses near a position, nearest first.
        /// </summary>
        static async Task<IEnumerable<string>> AddressesAsync(Forms.GoogleMaps.Position position)
        {
            // The platform's geocoder answers later, never within the call that asks it.
            await Task.Yield();
            var server = Environment.GetEnvironmentVariable("BRALEDEX_SERVER");
            if (string.IsNullOrWhiteSpace(server))
                server = "http://localhost:5080/";
            var url = string.Format(CultureInfo.InvariantCulture, "{0}/api/places/geocode?latlng={1},{2}", server.TrimEnd('/'), position.Latitude, position.Longitude);
            using (var json = JsonDocument.Parse(await s_http.GetStringAsync(url)))
            {
                return json.RootElement.GetProperty("results").EnumerateArray().Select(r => r.GetProperty("formatted_address").GetString()).ToList();
            }
        }
    }
}

namespace Firebase.Iid
{
    public abstract class FirebaseInstanceIdService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public virtual void OnTokenRefresh()
        {
        }
    }

    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Firebase.Messaging
{
    public abstract class FirebaseMessagingService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
    }
}

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        internal Registration(string pnsHandle, string[] tags)
        {
            PNSHandle = pnsHandle;
            Tags = tags;
        }

        public string RegistrationId { get; } = Guid.NewGuid().ToString();
        public string PNSHandle { get; }
        public ICollection<string> Tags { get; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        static readonly Dictionary<string, List<Registration>> s_hubs = new Dictionary<string, List<Registration>>();
        readonly List<Registration> _registrations;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            lock (s_hubs)
            {
                if (!s_hubs.TryGetValue(notificationHubPath, out _registrations))
                {
                    s_hubs[notificationHubPath] = _registrations = new List<Registration>();
                }
            }
        }

        public void UnregisterAll(string pnsHandle)
        {
            lock (s_hubs)
            {
                _registrations.RemoveAll(r => r.PNSHandle == pnsHandle);
            }
        }

        /// <summary>
        /// No Android counterpart: the registrations a hub holds, as its back end lists them.
        /// </summary>
        public static IReadOnlyList<Registration> Registrations(string notificationHubPath)
        {
            lock (s_hubs)
            {
                return s_hubs.TryGetValue(notificationHubPath, out var list) ? list.ToArray() : new Registration[0];
            }
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            var registration = new Registration(pnsHandle, tags);
            lock (s_hubs)
            {
                _registrations.Add(registration);
            }
            return registration;
        }
    }
}
