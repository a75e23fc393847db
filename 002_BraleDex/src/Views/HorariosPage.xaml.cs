/*
 * Lists the schedules for a route between two stations, lets the user select one, and opens its
 * seat page. The constructor builds the view model from the three ids and binds it. Tapping a row
 * keeps a single schedule selected, and the button reads that selection before navigating or
 * showing an error.
 */
using Plugin.Multilingual;
using BraleDex.Entities;
using BraleDex.ViewModel;
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using BraleDex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorariosPage : ContentPage
    {
        /// <summary>
        /// Shared by both handlers, whose Horarios items carry the Selected flags.
        /// </summary>
        private HorariosViewModel _vm;
        public HorariosPage(long idRuta, long idEstacionInicio, long idEstacionDestino)
        {
            InitializeComponent();
            _vm = new HorariosViewModel(idRuta, idEstacionInicio, idEstacionDestino);
            BindingContext = _vm;
        }


        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is HorarioRuta horario)
            {
                // Tapping the already selected schedule changes nothing.
                if (!horario.Selected)
                {
                    // Clearing every flag first leaves exactly one schedule selected.
                    _vm.Horarios.ForEach(x => { x.Selected = false; });
                    horario.Selected = true;
                }
            }
        }

        private async void GradientButtonSec_OnClicked(object sender, EventArgs e)
        {
            // The no-selection message is looked up in the app's resources for the current
            // culture.
            ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);

            System.Globalization.CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            if (_vm.Horarios.Any(x => x.Selected))
            {
                var horario = _vm.Horarios.FirstOrDefault(x => x.Selected);
                // A schedule with zero seats shows an alert instead of the seat page.
                if (horario != null && horario.Asientos > 0)
                    Navigation.PushModalAsync(new AsientosPage(horario.IdRutaDia, horario.IdEstacionDiaInicio,
                        horario.IdEstacionDiaDestino));
                else
                    await Application.Current.MainPage.DisplayAlert("Error", "El horario seleccionado ya no cuenta con asientos disponibles", "Ok");
            }
            else
                DisplayAlert("Error", resmgr.GetString("DebeSeleccionarHorario", ci), "Ok");
        }
    }
}
