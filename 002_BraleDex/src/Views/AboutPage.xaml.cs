using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Must come before the lines below, which use elements this call creates from the
            // XAML.
            InitializeComponent();
            // The year is read once, at construction.
            MainText.Text = $"{DateTime.Now.Year} ©garnoNia";
            FenrelorLogo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async (view) =>
                {
                    await Navigation.PushModalAsync(new WebViewPage());
                })
            });

            Soporte.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async (view) =>
                {
                    Device.OpenUri(new Uri("mailto:soporte@helpdesk.example"));
                })
            });
        }
    }
}
