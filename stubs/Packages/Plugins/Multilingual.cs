// Stand-in for the Plugin.Multilingual package (not served here): the device culture is this
// machine's UI culture, and the app's current culture defaults to it.
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static MultilingualImplementation Current { get; } = new MultilingualImplementation();
    }

    public class MultilingualImplementation
    {
        CultureInfo _current;

        public CultureInfo DeviceCultureInfo => CultureInfo.CurrentUICulture;

        public CultureInfo CurrentCultureInfo
        {
            get => _current ?? DeviceCultureInfo;
            set => _current = value;
        }
    }
}
