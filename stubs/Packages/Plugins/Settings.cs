// Stand-in for the Xam.Plugins.Settings package (not served here): key/value settings kept in a
// JSON file, from the environment variable SETTINGS_FILE or else
// <LocalApplicationData>/Plugin.Settings/settings.json. Every read loads the file, every write saves it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Typed access to the persisted settings.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, long value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    /// <summary>
    /// Stores every value as invariant text; a null string removes the key.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        static readonly object Gate = new object();

        static string FilePath => Path.GetFullPath(Environment.GetEnvironmentVariable("SETTINGS_FILE") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings", "settings.json"));

        static Dictionary<string, string> Load(string path)
        {
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        static string Get(string key)
        {
            lock (Gate)
            {
                Load(FilePath).TryGetValue(key, out var value);
                return value;
            }
        }

        static bool Set(string key, string value)
        {
            lock (Gate)
            {
                var path = FilePath;
                var values = Load(path);
                if (value == null) values.Remove(key);
                else values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each write rewrites the whole file, and the lock covers only this process; the
                // real plugin writes through the platform's preference store (SharedPreferences on
                // Android, NSUserDefaults on iOS) and uses no file.
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue) => bool.TryParse(Get(key), out var v) ? v : defaultValue;

        public int GetValueOrDefault(string key, int defaultValue) =>
            int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public long GetValueOrDefault(string key, long defaultValue) =>
            long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            DateTime.TryParse(Get(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var v) ? v : defaultValue;

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());

        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, long value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }
}
