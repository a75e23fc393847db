/*
 * Full-screen page without a navigation bar that plays a video from the URI string given to the
 * constructor. A WebView subclass exposes a JavaScript-evaluation delegate as a bindable property.
 */
using InTheHand.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class VideoPage : ContentPage
    {
        string _video;

        public VideoPage(string video)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _video = video;
            SetSource();
        }

        public async Task SetSource()
        {
            // Runs synchronously because it contains no await. A relative or malformed string
            // makes new Uri throw, and that exception is stored in the returned Task rather than
            // thrown from the constructor.
            Media.Source = new Uri(_video);
        }
    }

    public class WebViewer : WebView
    {
        public Func<string, Task<string>> EvaluateJavascript
        {
            get => (Func<string, Task<string>>)GetValue(EvaluateJavascriptProperty);
            set => SetValue(EvaluateJavascriptProperty, value);
        }

        /// <summary>
        /// OneWayToSource sends a value set on this property out to the bound source, so a binding
        /// receives the delegate rather than supplying it.
        /// </summary>
        public static BindableProperty EvaluateJavascriptProperty = BindableProperty.Create(
            nameof(EvaluateJavascript),
            typeof(Func<string, Task<string>>),
            typeof(WebViewer),
            null,
            BindingMode.OneWayToSource);
    }
}
