using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Label with an extra bindable IsUnderlined flag, false by default and two-way. The class
    /// itself only stores the value and draws nothing with it.
    /// </summary>
    public class Underlined : Label
    {
        public static readonly BindableProperty IsUnderlinedProperty =
            BindableProperty.Create("IsUnderlined", typeof(bool), typeof(Underlined), false, BindingMode.TwoWay);

        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }
    }
}
