/*
 * Foreground service that raises the app icon badge by one for each start. It calls
 * StartForeground first, then posts the badge update to the main activity's UI thread, then stops
 * itself. Errors from the update are caught and dropped.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;

namespace BraleDex.Droid.Notifications
{
    [Service]
    class BadgeService : Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // This must run before anything else, because Android 8+ starts this service with
            // StartForegroundService, which requires a prompt StartForeground call.
            RegisterForegroundService();

            try
            {
                MainActivity.instance.RunOnUiThread(async () =>
                {
                    try
                    {
                        // The stored count is raised first and the badge is set to the new value,
                        // so a count of 3 becomes 4 and the badge shows 4.
                        Entities.Settings.Notificaciones++;
                        Plugin.Badge.CrossBadge.Current.SetBadge(Entities.Settings.Notificaciones);
                    }
                    catch (Exception ex)
                    {

                    }
                });
            }
            catch (Exception ex)
            {
            }
            // These run right after the update is posted, so the stop can come before the posted
            // lambda runs.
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

            // NotificationMessageService uses the same id, 1337.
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
