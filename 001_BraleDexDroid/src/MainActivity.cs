using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.GoogleMaps;

namespace BraleDex.Droid
{
    /// <summary>
    /// The launcher activity: starts Forms and the shared app. Opened from a notification, it
    /// first stores the notification's page and parameters where the shared code reads them.
    /// </summary>
    [Activity(Label = "BraleDex", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity instance;

        protected override void OnCreate(Bundle bundle)
        {
            instance = this;
            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            // What Xamarin.FormsGoogleMaps.Init sets up: the map's reverse geocoder, here the
            // places service behind the app's API address.
            Geocoder.AddressesForPosition = DireccionesAsync;

            if (Intent.HasExtra("notificacion"))
            {
                Entities.Settings.NotificationPageToOpen = Intent.GetStringExtra("pageToOpen") ?? string.Empty;
                Entities.Settings.NotificationParameters = Intent.GetStringExtra("parameters") ?? string.Empty;
            }

            LoadApplication(new App());
        }

        /// <summary>
        /// The addresses near a position, nearest first.
        /// </summary>
        static async Task<IEnumerable<string>> DireccionesAsync(Position position)
        {
            using (var http = new HttpClient())
            {
                var url = string.Format(CultureInfo.InvariantCulture, "{0}places/geocode?latlng={1},{2}", Entities.Settings.ApiUri, position.Latitude, position.Longitude);
                using (var json = JsonDocument.Parse(await http.GetStringAsync(url)))
                {
                    return json.RootElement.GetProperty("results").EnumerateArray().Select(r => r.GetProperty("formatted_address").GetString()).ToList();
                }
            }
        }
    }
}
