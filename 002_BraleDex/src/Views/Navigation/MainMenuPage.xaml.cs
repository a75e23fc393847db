/*
 * Shows a menu list bound to a PrincipalPerfilViewModel and acts on the tapped entry. The logout
 * entry asks for confirmation with localized text, awaits LoginModel's logout and then raises
 * CerrarSesion. Most other entries open their page modally; a few are built with fixed constructor
 * arguments and the rest through reflection. Subscribers learn of logout and of a go-home request
 * only through the two events.
 */
using Plugin.Settings;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Resources;
using BraleDex.ViewModel;
using Plugin.Multilingual;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.VersionTracking;

namespace BraleDex.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        PrincipalPerfilViewModel _vm;
        public event EventHandler CerrarSesion;
        public event EventHandler GoHome;

        public MainMenuPage(INavigation navigation)
        {
            InitializeComponent();
            _vm = new PrincipalPerfilViewModel();
            this.BindingContext = _vm;
            var versiontracking = CrossVersionTracking.Current;
        }
        private async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped entry is read from the list's SelectedItem; anything that is not a
            // SampleCategory gives null and the tap is ignored.
            SampleCategory sample = LvPantallas.SelectedItem as SampleCategory;
            if (sample != null)
            {
                if (sample.Page == typeof(CerrarSesionPage))
                {
                    // Dialog texts are looked up in the AppResources table for the culture the
                    // multilingual plugin reports as current.
                    ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                    CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                    var answer = await DisplayAlert
                        (resmgr.GetString("CerrarSesion", ci),
                        resmgr.GetString("CerrarSesionPregunta", ci),
                        resmgr.GetString("Si", ci),
                        resmgr.GetString("No", ci));
                    // Logout runs only when the user picks the affirmative button, and it is
                    // awaited before CerrarSesion fires, so subscribers act after the session has
                    // ended.
                    if (answer)
                    {
                        LoginModel model = new LoginModel();
                        await model.LogOutAsync();
                        OnCerrarSesion();
                    }
                }
                else if (sample.Page == typeof(MetodosPagoPage))
                {
                    // These pages take constructor arguments, so they are created directly rather
                    // than through Activator.
                    await Navigation.PushModalAsync(new MetodosPagoPage(false));
                }
                else if (sample.Page == typeof(AvisoPrivacidadPage))
                {
                    await Navigation.PushModalAsync(new AvisoPrivacidadPage());
                }
                else if (sample.Page == typeof(EstacionesPage))
                {
                    await Navigation.PushModalAsync(new EstacionesPage(9));
                }
                else if (sample.Page == typeof(HorariosPage))
                {
                    await Navigation.PushModalAsync(new HorariosPage(9, 5, 4));
                }
                  
                else
                {

                    // Activator needs a public parameterless constructor, and the "as" cast gives
                    // null when the type is not a Page.
                    var page = Activator.CreateInstance(sample.Page) as Page;
                    await Navigation.PushModalAsync(page);
                    // Deselect Item
                    LvPantallas.SelectedItem = null;
                }
            } 
        }

        /// <summary>
        /// Forwards an incoming go-home notification to this page's own GoHome subscribers.
        /// </summary>
        void PreguntasSocioOnGoHome(object sender, EventArgs eventArgs)
        {
            OnGoHome();
        }

        protected virtual void OnCerrarSesion()
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list.
            var handler = CerrarSesion;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnGoHome()
        {
            var handler = GoHome;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
