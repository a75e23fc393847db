/*
 * Keeps the Firebase token and re-registers it with an Azure Notification Hub whenever Firebase
 * refreshes it. The token is saved to settings, old hub registrations for it are removed, and it
 * is registered again under the device id as its tag.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using System.Collections.Generic;
using WindowsAzure.Messaging;

namespace BraleDex.Droid.Notifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        NotificationHub hub;

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)
        {
            // The token is saved before any hub call, so it is kept even if registration fails.
            BraleDex.Entities.Settings.RegistrationId = token;
            hub = new NotificationHub("<notification-hub-name>", "<notification-hub-listen-connection-string>", this);

            try
            {
                // Clears every earlier registration for this token, so the Register call below
                // does not add a duplicate. A failure here is logged, and registration still goes
                // ahead.
                hub.UnregisterAll(token);
            }
            catch (System.Exception ex)
            {
                Log.Error(TAG, ex.Message);
            }

            List<string> templateCategories = new List<string>();
            // The single tag is the device id, so a hub send aimed at that tag reaches only this
            // device.
            templateCategories.Add(BraleDex.Entities.Settings.DeviceId);

            // A failed registration is logged too, so the service goes on running.
            try
            {
                var registrationId = hub.Register(token, templateCategories.ToArray()).RegistrationId;

                Log.Debug(TAG, "Successful registration of ID " + registrationId);
            }
            catch (System.Exception ex)
            {
                Log.Error(TAG, ex.Message);
            }
        }
    }
}
