using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Overlay that covers its cell while a page loads; the spinner runs only while the overlay
    /// is visible.
    /// </summary>
    public class CustomActivityIndicator : ContentView
    {
        readonly ActivityIndicator _indicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public CustomActivityIndicator()
        {
            SetDynamicResource(BackgroundColorProperty, "TranslucidWhite");
            _indicator.IsRunning = IsVisible;
            Content = _indicator;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsVisible))
            {
                _indicator.IsRunning = IsVisible;
            }
        }
    }
}
