// Stand-in for Mono.Android's Android.App, Android.Content, Android.OS, Android.Util,
// Android.Runtime and the namespaces 001_BraleDexDroid only imports (Android.Net,
// Android.Provider, Android.Media, Android.Content.PM, Android.Content.Res). The system side
// (activities, services, notifications, pending intents) runs in-process on the device's single
// UI thread (Android.OS.UiThread, which has no Android counterpart: it is the main looper).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public enum StartCommandResult
    {
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1
    }

    /// <summary>
    /// The application context; Android creates it before any activity or service.
    /// </summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public abstract class Service : Context
    {
        int _foregroundId;

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        /// <summary>
        /// Posts the ongoing notification that keeps the service in the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            _foregroundId = id;
            NotificationManager.Instance.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && _foregroundId != 0)
            {
                NotificationManager.Instance.Cancel(_foregroundId);
            }
            _foregroundId = 0;
        }

        /// <summary>
        /// StopSelf does nothing in this stub, so the service goes on running, unlike Android,
        /// where it stops the started service and calls its OnDestroy.
        /// </summary>
        public void StopSelf()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Runs the action at once on the UI thread, or queues it there from another thread.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (UiThread.IsCurrent)
            {
                action();
            }
            else
            {
                UiThread.Post(action);
            }
        }

        internal void Launch(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            OnStart();
        }
    }

    public class Notification
    {
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public bool Ongoing { get; private set; }
        public bool AutoCancel { get; private set; }
        public string ChannelId { get; private set; }

        public class Builder
        {
            readonly Notification _n = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetOngoing(bool ongoing) { _n.Ongoing = ongoing; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetChannelId(string channelId) { _n.ChannelId = channelId; return this; }

            public Notification Build()
            {
                return _n;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000
    }

    /// <summary>
    /// Keeps an intent for later; one exists per request code and target, and UpdateCurrent
    /// replaces the extras of the existing one.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<(int, Type), PendingIntent> s_all = new Dictionary<(int, Type), PendingIntent>();

        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (s_all)
            {
                if (s_all.TryGetValue((requestCode, intent.Component), out var existing))
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    {
                        existing.Intent = intent;
                    }
                    return existing;
                }
                return s_all[(requestCode, intent.Component)] = new PendingIntent(intent);
            }
        }

        /// <summary>
        /// Opens the kept intent: launches its activity with its extras.
        /// </summary>
        public void Send()
        {
            Application.Context.StartActivity(Intent);
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; internal set; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The status bar: keeps the channels and the notifications shown, and raises Posted for each
    /// notification posted.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly ConcurrentDictionary<int, Notification> _active = new ConcurrentDictionary<int, Notification>();

        public event Action<int, Notification> Posted;

        public IReadOnlyDictionary<int, Notification> ActiveNotifications => _active;

        /// <summary>
        /// Creating an existing channel only updates its name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                if (_channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                }
                else
                {
                    _channels[channel.Id] = channel;
                }
            }
        }

        public void Notify(int id, Notification notification)
        {
            _active[id] = notification;
            // Any notification is kept and raised whatever its channel id, unlike Android 8 and
            // later, which does not show a notification whose channel was never created.
            Posted?.Invoke(id, notification);
        }

        public void Cancel(int id)
        {
            _active.TryRemove(id, out _);
        }
    }
}

namespace Android.Content
{
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        static int s_startId;

        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources => Resources.Shared;

        public Java.Lang.Object GetSystemService(string name)
        {
            // Any name but the notification service gives null in this stub, unlike Android, which
            // returns the matching system service.
            return name == NotificationService ? Android.App.NotificationManager.Instance : null;
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        /// <summary>
        /// Creates the service on the UI thread and calls its OnStartCommand there.
        /// </summary>
        public ComponentName StartService(Intent service)
        {
            // Each call creates a new service instance, unlike Android, which keeps one instance
            // of a running service and calls OnStartCommand on that same instance for each later
            // start.
            UiThread.Post(() =>
            {
                var instance = (Android.App.Service)Activator.CreateInstance(service.Component);
                instance.OnStartCommand(service, 0, Interlocked.Increment(ref s_startId));
            });
            return new ComponentName(service.Component.FullName);
        }

        public ComponentName StartForegroundService(Intent service)
        {
            // Nothing here requires the service to call StartForeground soon after it starts,
            // unlike Android, which stops an app whose foreground service does not.
            return StartService(service);
        }

        /// <summary>
        /// Creates the activity on the UI thread and runs OnCreate and OnStart.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            // The intent's flags, such as ClearTop or SingleTop, are ignored and a new activity is
            // always created, unlike Android, which can reuse or clear existing activities
            // according to them.
            UiThread.Post(() => ((Android.App.Activity)Activator.CreateInstance(intent.Component)).Launch(intent));
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>
        /// The class the intent starts.
        /// </summary>
        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return _extras.TryGetValue(name, out var v) ? v : null;
        }

        public bool HasExtra(string name)
        {
            return _extras.ContainsKey(name);
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Reads the files the app ships in its Assets folder.
    /// </summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(fileName);
            }
            return File.OpenRead(path);
        }
    }

    /// <summary>
    /// The app's resources, found through its Resource class (the assembly's
    /// ResourceDesignerAttribute); string values come from Resources/values/*.xml beside the app.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        internal static Type Designer
        {
            get
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var attr = asm.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>().FirstOrDefault(a => a.IsApplication);
                    if (attr != null)
                    {
                        return asm.GetType(attr.FullName);
                    }
                }
                return null;
            }
        }

        internal static string NameOf(string kind, int id)
        {
            var fields = Designer?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0];
            return fields.FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        public string GetString(int id)
        {
            var name = NameOf("String", id);
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
            var value = name == null || !Directory.Exists(dir) ? null : Directory.GetFiles(dir, "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements("string"))
                .FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value;
            if (value == null)
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        /// <summary>
        /// The art itself is not shipped, so a known drawable id gives a blank bitmap.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            if (NameOf("Drawable", id) == null)
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return new Android.Graphics.Drawables.BitmapDrawable(this, new Android.Graphics.Bitmap(48, 48));
        }
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports Q in this stub, unlike Android, which reports the API level of the
            /// device it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    /// <summary>
    /// No Android counterpart: the device's main thread and its message queue (Android's main
    /// looper). Awaits on it come back to it, and it counts pending async void work and the last
    /// time it ran anything, so the device can wait until the app is idle.
    /// </summary>
    internal static class UiThread
    {
        static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        static readonly Thread s_thread;
        static int s_pending;
        static int s_running;
        internal static long LastActivity = Environment.TickCount64;
        internal static Action AfterEach;
        internal static Action<Exception> Crashed;

        static UiThread()
        {
            s_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            s_thread.Start();
        }

        internal static bool IsCurrent => Thread.CurrentThread == s_thread;

        internal static bool Busy => s_queue.Count > 0 || s_running > 0;

        internal static int PendingAsync => s_pending;

        internal static void Post(Action action)
        {
            s_queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it, rethrowing what it threw.
        /// </summary>
        internal static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            foreach (var action in s_queue.GetConsumingEnumerable())
            {
                s_running = 1;
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception ex)
                {
                    // An exception from a posted action goes to Crashed and the loop goes on with
                    // the next one, unlike Android, where an uncaught exception on the main thread
                    // ends the app.
                    Crashed?.Invoke(ex);
                }
                LastActivity = Environment.TickCount64;
                s_running = 0;
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref s_pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref s_pending);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// Logcat: a person using the phone does not see it, so it goes to the debug trace.
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
            return msg.Length;
        }

        public static int Error(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + " error: " + msg);
            return msg.Length;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Copies the app's ids into library Resource classes; here every id is already a
        /// constant of the app, so there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public class RingtoneManager : Java.Lang.Object
    {
    }
}
