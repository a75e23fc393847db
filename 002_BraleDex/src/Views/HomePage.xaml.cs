/*
 * Each appearance of the page resets its content to force a new layout, then fades and scales in
 * the image before fading in both buttons. The buttons send "Login" or "SignUp" through
 * MessagingCenter, and whatever subscribes handles them.
 */
using System;
using System.Threading.Tasks;
using BraleDex.Helpers;
using BraleDex.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();

        }

        #region Event handlers

        private void ButtonIniciarSesion_OnClicked(object sender, EventArgs e)
        {
            // The page is the sender, so subscribers must register for HomePage with this message
            // name.
            MessagingCenter.Send(this, "Login");
        }

        private void ButtonUnete_OnClicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "SignUp");
        }

        #endregion


        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Force measure pass
            var originalContent = Content;
            // Clearing and then restoring Content makes the page measure its layout again before
            // the animation runs.
            Content = null;
            Content = originalContent;

            Animations();
        }
        #endregion
        private async void Animations()
        {
            // Opacity and scale are reset on every appearance, so the animation replays each time
            // the page shows.
            ImageVellaro.Opacity = 0.0;
            ImageVellaro.IsVisible = true;
            ImageVellaro.Scale = 0.8;
            ButtonUnete.Opacity = 0.0;
            ButtonUnete.IsVisible = true;
            ButtonIniciarSesion.Opacity = 0.0;
            ButtonIniciarSesion.IsVisible = true;

            await Task.WhenAll(
                ImageVellaro.FadeTo(1.0, 600),
                ImageVellaro.ScaleTo(1.0, 600)
            );

            // The buttons start only after the 600 ms image animation ends, so they are fully
            // shown at 1100 ms.
            await Task.WhenAll(
                ButtonUnete.FadeTo(1.0, 500),
                ButtonIniciarSesion.FadeTo(1.0, 500)
            );
        }
    }
}
