/*
 * Shows the terms-and-conditions PDF for the current culture in a web view with a loading
 * indicator, and records whether the user accepted. InitializeComponent must run before the named
 * controls are touched.
 */
using System;
using BraleDex.Entities;
using BraleDex.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    public partial class TerminosCondicionesPage
    {
        /// <summary>
        /// Starts false in Init; this page sets it true only in the accept handler, just before
        /// closing the modal.
        /// </summary>
        public bool Aceptado { get; set; }
        bool perfil = false;
        public TerminosCondicionesPage()
        {
            Init();
        }

        private void Init()
        {
            
            NavigationPage.SetHasNavigationBar(this, false); 
            InitializeComponent();
       
               
            Aceptado = false;
            Loading.IsVisible = true;

                // The culture code is appended to the file name, so each culture needs its own
                // PDF.
                WebViewView.Source = new UrlWebViewSource
                {
                    Url = "https://docs.google.com/gview?embedded=true&url=https://documents.example/documentos/terminos_condiciones_"
                          + Settings.Culture + ".pdf"
                };

            // The indicator shows while a page loads and hides once navigation finishes, including
            // the first load.
            WebViewView.Navigating+= ((sender, args) => { Loading.IsVisible = true; });
            WebViewView.Navigated += ((sender, args) => { Loading.IsVisible = false; });
            CancelarButton.IsVisible = false;
        }

        private void AceptarButton_OnClicked(object sender, EventArgs e)
        {
            Aceptado = true;
        
            // The pop isn't awaited, so the handler returns before the page has closed.
            Navigation.PopModalAsync();

        }

        private void CancelarButton_OnClicked(object sender, EventArgs e)
        {
            Aceptado = false;
            if (perfil){
                Navigation.PopModalAsync();
            }else{
                Navigation.PopModalAsync();
            }
        }
    }
}
