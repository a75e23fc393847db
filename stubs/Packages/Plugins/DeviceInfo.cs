// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): describes this machine; the id
// is a Guid made on first use and kept through the Plugin.Settings stand-in.
using System;
using Plugin.Settings;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        const string IdKey = "Plugin.DeviceInfo.Id";

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();

        public string Id
        {
            get
            {
                var id = CrossSettings.Current.GetValueOrDefault(IdKey, (string)null);
                if (id == null)
                {
                    id = Guid.NewGuid().ToString();
                    CrossSettings.Current.AddOrUpdateValue(IdKey, id);
                }
                return id;
            }
        }
    }
}
