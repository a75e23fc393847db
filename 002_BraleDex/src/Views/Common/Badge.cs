/*
 * Draws a small round badge: a Frame fixed at 30 by 30 with corner radius 15 holding one centred
 * 10-point Label. Each bindable property's change callback pushes the new value straight onto the
 * label or the frame. The constructor copies the default colours across once, because
 * Xamarin.Forms fires no change callback for a property that still holds its default value.
 */
using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Round badge showing BadgeText in BadgeTextColor over BadgeBackgroundColor.
    /// </summary>
    public class Badge : Frame
    {
        readonly Label _label = new Label
        {
            FontSize = 10,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };

        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable)._label.Text = (string)newValue);

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.White,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable)._label.TextColor = (Color)newValue);

        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(Badge), Color.Red,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).BackgroundColor = (Color)newValue);

        public string BadgeText
        {
            get { return (string)GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

        public Color BadgeTextColor
        {
            get { return (Color)GetValue(BadgeTextColorProperty); }
            set { SetValue(BadgeTextColorProperty, value); }
        }

        public Color BadgeBackgroundColor
        {
            get { return (Color)GetValue(BadgeBackgroundColorProperty); }
            set { SetValue(BadgeBackgroundColorProperty, value); }
        }

        public Badge()
        {
            Padding = 0;
            HasShadow = false;
            // Half of the 30-unit width and height, which rounds the square into a circle;
            // changing one size without the other gives an oval-ended pill instead.
            CornerRadius = 15;
            WidthRequest = 30;
            HeightRequest = 30;
            _label.TextColor = BadgeTextColor;
            BackgroundColor = BadgeBackgroundColor;
            Content = _label;
        }
    }
}
