/*
 * Gives a Button a corner radius of 20 and an IconText property. A non-empty IconText becomes a
 * FontAwesome FontImageSource on ImageSource, and an empty or null one clears the image. Because
 * the callback runs only on a change, the empty default leaves any ImageSource set elsewhere
 * untouched.
 */
using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Button with rounded corners that shows the FontAwesome glyph IconText before its Text.
    /// </summary>
    public class RoundedButton : Button
    {
        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(RoundedButton), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((RoundedButton)bindable).ImageSource =
                    string.IsNullOrEmpty((string)newValue) ? null : new FontImageSource { Glyph = (string)newValue, FontFamily = "FontAwesome" });

        public string IconText
        {
            get { return (string)GetValue(IconTextProperty); }
            set { SetValue(IconTextProperty, value); }
        }

        public RoundedButton()
        {
            CornerRadius = 20;
        }
    }
}
