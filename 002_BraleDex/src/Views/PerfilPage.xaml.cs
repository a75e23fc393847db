/*
 * Shows a profile screen with no navigation bar, bound to a new PerfilViewModel, and opens a
 * localized photo-source menu when the avatar is tapped. The chosen button text decides whether
 * the view model's camera or gallery method runs.
 */
using System;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.ViewModel;
using Xamarin.Forms;

namespace BraleDex.Views
{
    public partial class PerfilPage : ContentPage
    {
        PerfilViewModel _vm;
        public PerfilPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new PerfilViewModel();
            BindingContext = _vm;
            
            var resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            // The culture is read once, when the page is built, so every later tap shows and
            // matches strings in that culture.
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            avatar.GestureRecognizers.Add(new TapGestureRecognizer(async view =>
            {
                var action = await this.DisplayActionSheet(
                                                resmgr.GetString("SeleccionarFoto", ci),
                                                resmgr.GetString("Cancelar", ci), null,
                                                resmgr.GetString("Camara", ci),
                                                resmgr.GetString("Galeria", ci));

                // The action sheet returns the text of the pressed button, so comparing it with
                // the same localized strings tells which option was picked. Cancel matches neither
                // branch, so nothing runs.
                if (action == resmgr.GetString("Camara", ci))
                {
                    _vm.TakePicture();
                }
                if (action == resmgr.GetString("Galeria", ci))
                {
                    _vm.PickPicture();
                }

            }));
        }
    }
}
