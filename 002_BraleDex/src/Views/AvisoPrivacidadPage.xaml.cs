/*
 * Shows a privacy notice PDF, chosen by the culture setting, in a web view whose loading indicator
 * follows navigation events; either button closes the modal page.
 */
using System;
using BraleDex.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvisoPrivacidadPage : ContentPage
    {
        bool acepto = false;
        public AvisoPrivacidadPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
            // Covers the empty view until the first Navigated event hides it.
            Loading.IsVisible = true;

			WebViewView.Source = new UrlWebViewSource 
            { 
                Url = "https://docs.google.com/gview?embedded=true&url=https://storage.example/documentos/aviso_privacidad_"+Settings.Culture+".pdf"
            };
            // Every later navigation shows the indicator again until Navigated fires.
            WebViewView.Navigating += (sender, args) =>
			{
                Loading.IsVisible = true;
			};
			WebViewView.Navigated += (sender, args) =>
			{
                Loading.IsVisible = false;
			};
        }

        void GradientButton_OnClicked(object sender, System.EventArgs e)
        {
            
            Navigation.PopModalAsync();
           
        }

        /// <summary>
        /// Same effect as the other button.
        /// </summary>
        void GradientButtonSec_OnClicked(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
