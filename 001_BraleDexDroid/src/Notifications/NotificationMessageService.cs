/*
 * Foreground service that turns the extras of an incoming push into a Notificaciones object and
 * publishes it through Xamarin.Forms MessagingCenter under "HubNotification", with the App as
 * sender. It calls StartForeground, reads the extras, posts the send to the main activity's UI
 * thread, then stops itself. Errors are swallowed.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;

namespace BraleDex.Droid.Notifications
{
    [Service]
    class NotificationMessageService : Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // This comes first because the service is started with StartForegroundService on
            // Android 8+.
            RegisterForegroundService();

            // Missing extras become empty strings, so subscribers never get null in these fields.
            var parameters = intent.GetStringExtra("parameters") ?? string.Empty;
            var pageToOpen = intent.GetStringExtra("pageToOpen") ?? string.Empty;
            var title = intent.GetStringExtra("title") ?? string.Empty;
            var message = intent.GetStringExtra("message") ?? string.Empty;

            try
            {
                MainActivity.instance.RunOnUiThread(async () =>
                {
                    try
                    {
                        var notify = new Entities.Notificaciones();
                        notify.PageToOpen = pageToOpen;
                        notify.Parameters = parameters;
                        notify.Titulo = title;
                        notify.Descripcion = message;
                        // Only subscribers registered for App senders with a Notificaciones
                        // argument under "HubNotification" receive this.
                        Xamarin.Forms.MessagingCenter.Send<App, Entities.Notificaciones>((App)Xamarin.Forms.Application.Current, "HubNotification", notify);
                    }
                    catch (Exception ex)
                    {

                    }
                });
            }
            catch (Exception ex)
            {
            }
            // The stop follows right after posting, so the service can end before the posted send
            // runs.
            StopForeground(true);
            StopSelf();
            return base.OnStartCommand(intent, flags, startId);
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        void RegisterForegroundService()
        {
            Notification notification = new Notification.Builder(this)
                   .SetContentTitle("onPoint")
                   .SetContentText("onPoint")
                   .SetSmallIcon(Resource.Drawable.ic_notification)
                   .SetContentIntent(BuildIntentToShowMainActivity())
                   .SetOngoing(true)
                   .Build();

            // BadgeService uses the same notification id.
            StartForeground(1337, notification);
        }

        PendingIntent BuildIntentToShowMainActivity()
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTask);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);

            return pendingIntent;
        }
    }
}
