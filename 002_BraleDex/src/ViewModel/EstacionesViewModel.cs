/*
 * Lists the stations of one route and checks the user's choice of departure and arrival stations.
 * Buscar swaps in an empty collection, fetches stations for IdRuta and adds them on the main
 * thread, showing the error description on failure. SeleccionaRelayCommand reads the
 * SeleccionadoInicio and SeleccionadoFin flags on each Estacion and answers with a localized
 * alert.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Resources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class EstacionesViewModel : VellaroViewModelBase
    {
        private ObservableCollection<Estacion> _estaciones;
        public ObservableCollection<Estacion> Estaciones
        {
            get => _estaciones;
            set
            {
                _estaciones = value;
                RaisePropertyChanged("Estaciones");
            }
        }

        public long IdRuta { get; set; }

        public EstacionesViewModel(long idRuta)
        {
            Estaciones = new ObservableCollection<Estacion>();
            IdRuta = idRuta;
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            // The empty collection replaces the old list before the fetch, so stations from an
            // earlier search never stay visible; items are added to whatever Estaciones holds when
            // the main-thread callback runs.
            Estaciones = new ObservableCollection<Estacion>();

            EstacionesModel model = new EstacionesModel();

            var result = await model.GetListAsync(IdRuta);

            Device.BeginInvokeOnMainThread(async () => {
                if (result.Error)
                {
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    foreach (var estacion in result.Result)
                    {
                        Estaciones.Add(estacion);
                    }
                }
                IsLoading = false;
            });
        }

        public RelayCommand SeleccionaRelayCommand
        {
            get
            {
                return new RelayCommand(async () => 
                {
                    // Alert texts come from the AppResources resources, looked up in the culture
                    // the Multilingual plugin reports as current.
                    System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                    var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

                    // Checks run in order: with no departure station chosen only that alert shows,
                    // and the arrival check runs only once a departure exists. An empty list fails
                    // the first check, because All is true when there are no items.
                    if(Estaciones.All(x => x.SeleccionadoInicio == false))
                    {
                        await App.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("DebeSeleccionarEstacionSalida", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    else if (Estaciones.All(x => x.SeleccionadoFin == false))
                    {
                        await App.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("DebeSeleccionarEstacionLlegada", ci), resmgr.GetString("Ok", ci));
                        return;
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert(resmgr.GetString("Todo", ci), resmgr.GetString("QueSigue", ci), resmgr.GetString("Ok", ci));
                    }
                });
            }
        }
    }
}
