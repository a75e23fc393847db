/*
 * Handles incoming Firebase data messages, and only once settings mark the user as confirmed. It
 * reads five keys from the payload. When a title and body are present it shows a notification that
 * opens MainActivity with the routing extras. Either way, it starts NotificationMessageService,
 * which forwards the message into the shared app, and BadgeService, which raises the badge. On
 * Android 8+ both are started as foreground services.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;
using Java.Lang;

namespace BraleDex.Droid.Notifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";

        //https://stackoverflow.com/questions/46162298/how-to-open-particular-activity-on-notification-click-in-fcm

        public override void OnMessageReceived(RemoteMessage message)
        {
            // If the user is not confirmed, the message is dropped: no notification, no
            // forwarding, no badge.
            if (Entities.Settings.Confirmado)
            {
                // FirstOrDefault on the key/value pairs returns a default pair when a key is
                // missing, so each of these values is null in that case.
                var messageBody = message.Data.FirstOrDefault(x => x.Key == "message").Value;
                var messageTitle = message.Data.FirstOrDefault(x => x.Key == "title").Value;
                var notificacion = message.Data.FirstOrDefault(x => x.Key == "notificacion").Value;
                var pageToOpen = message.Data.FirstOrDefault(x => x.Key == "pageToOpen").Value;
                var parameters = message.Data.FirstOrDefault(x => x.Key == "parameters").Value;

                // The body only has to be non-empty, but the title must also hold more than
                // whitespace. A title of "  " shows nothing, while a body of " " passes.
                if (!string.IsNullOrEmpty(messageBody) && !string.IsNullOrWhiteSpace(messageTitle))
                {
                    CreateNotification(messageTitle, messageBody, notificacion, pageToOpen, parameters);
                }

                // Both services start even when no notification was shown, so forwarding and
                // badging do not depend on the title and body.
                var messageIntent = new Intent(this, typeof(NotificationMessageService));
                messageIntent.PutExtra("pageToOpen", pageToOpen);
                messageIntent.PutExtra("parameters", parameters);
                messageIntent.PutExtra("title", messageTitle);
                messageIntent.PutExtra("message", messageBody);

                var badgeIntent = new Intent(this, typeof(BadgeService));
                badgeIntent.PutExtra("pageToOpen", pageToOpen);

                // Android 8+ does not let a background service start another service plainly. Both
                // target services call StartForeground at once to meet this.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    this.StartForegroundService(messageIntent);
                    this.StartForegroundService(badgeIntent);
                }
                else
                {
                    this.StartService(messageIntent);
                    this.StartService(badgeIntent);
                }
            }
        }

        // Builds a tap-to-open notification whose intent carries the notificacion, pageToOpen and
        // parameters extras on to MainActivity.
        void CreateNotification(string title, string desc, string notificacion, string pageToOpen, string parameters)
        {
            //Unique Request Code to avoid PendingIntent Collision.
            var intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra("notificacion", notificacion);
            intent.PutExtra("pageToOpen", pageToOpen);
            intent.PutExtra("parameters", parameters);

            // ClearTop makes the tap reuse a MainActivity already on the stack and drops the
            // activities above it.
            intent.AddFlags(ActivityFlags.ClearTop);
            var rnd = new System.Random();
            int pendingIntentId = 0;
            // Next(8999) gives 0 to 8998, so the id falls in 1000 to 9998. The same number is the
            // request code and the notification id. Two messages therefore usually keep separate
            // notifications and extras, but a repeated draw replaces the earlier one.
            pendingIntentId = rnd.Next(9999 - 1000) + 1000;
            var pendingIntent = PendingIntent.GetActivity(this, pendingIntentId, intent, PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_notification2)
                .SetContentTitle(title)
                .SetContentText(desc)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Android 8+ needs a channel for the notification to show. The channel id comes
                // from resources, and the channel takes this message's title as its name.
                string channelId = GetString(Resource.String.default_notification_channel_id);
                var channel = new NotificationChannel(channelId, title, NotificationImportance.High);
                channel.Description = desc;
                notificationBuilder.SetChannelId(channelId);
                notificationManager.CreateNotificationChannel(channel);
            }

            notificationManager.Notify(pendingIntentId, notificationBuilder.Build());

        }
    }
}
