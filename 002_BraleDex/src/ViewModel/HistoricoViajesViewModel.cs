/*
 * Loads one trip-history record by id and can cancel it. The constructor shows an empty
 * HistoricoViaje and starts Buscar unawaited; Buscar's result replaces the record on the main
 * thread or is reported as an error. CancelarViaje deletes by the loaded record's Id and signals
 * success by raising "Cancelado".
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class HistoricoViajesViewModel : VellaroViewModelBase
    {
        private HistoricoViaje _historicoViaje;

        public long Id { get;set; }

        public HistoricoViaje HistoricoViaje
        {
            get => _historicoViaje;
            set
            {
                _historicoViaje = value;
                RaisePropertyChanged("HistoricoViaje");
            }
        }

        public HistoricoViajesViewModel(long id)
        {

            Id = id;
            HistoricoViaje = new HistoricoViaje();
            Buscar();
        }

        private async Task Buscar()
        {
            IsLoading = true;

            HistoricoViajesModel model = new HistoricoViajesModel();

            var result = await model.GetAsync(Id);

            Device.BeginInvokeOnMainThread(async () => {
                if (result.Error)
                {
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    HistoricoViaje = result.Result;
                }
                IsLoading = false;
            });

        }

        public async Task CancelarViaje()
        {
            IsLoading = true;

            HistoricoViajesModel model = new HistoricoViajesModel();

            // Uses the Id of the record stored by Buscar rather than the Id property passed to the
            // constructor.
            var result = await model.DeleteAsync(HistoricoViaje.Id);

            if(result.Error)
            {
                await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
            }
            else
            {
                // Notifies the view under a name no property has, so a listener for "Cancelado"
                // learns that the deletion succeeded.
                RaisePropertyChanged("Cancelado");
            }

            IsLoading = false;
        }

        public RelayCommand FinalizarCommand
        {
            get
            {
                return new RelayCommand(async () => 
                {
                });
            }
        }
    }
}
