using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Picker whose Icon names a drawable that the Android renderer draws at the field's end.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(CustomPicker), string.Empty);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
