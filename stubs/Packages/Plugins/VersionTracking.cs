// Stand-in for the Xam.Plugin.VersionTracking package (not served here): the current version is the
// running app's assembly version (its informational version when set).
using System.Reflection;
using Xamarin.Forms;

namespace Plugin.VersionTracking
{
    public static class CrossVersionTracking
    {
        public static VersionTrackingImplementation Current { get; } = new VersionTrackingImplementation();
    }

    public class VersionTrackingImplementation
    {
        public string CurrentVersion
        {
            get
            {
                var assembly = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                var informational = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return informational?.Split('+')[0] ?? assembly?.GetName().Version?.ToString();
            }
        }
    }
}
