using Android.App;
using Android.OS;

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
            global::Xamarin.FormsGoogleMaps.Init(this, bundle);

            if (Intent.HasExtra("notificacion"))
            {
                Entities.Settings.NotificationPageToOpen = Intent.GetStringExtra("pageToOpen") ?? string.Empty;
                Entities.Settings.NotificationParameters = Intent.GetStringExtra("parameters") ?? string.Empty;
            }

            LoadApplication(new App());
        }
    }
}
