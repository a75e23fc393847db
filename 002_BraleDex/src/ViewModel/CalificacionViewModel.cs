/*
 * Submits a rating and a comment for one pending trip rating. The constructor stores the pending
 * item, and GuardarCommand calls Guardar. Guardar posts IdRutaCliente, Calificacion and
 * Comentarios, then on the main thread either shows the error or sends "Calificado" with true.
 * IsLoading is set before the post and cleared inside the main-thread callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class CalificacionViewModel : VellaroViewModelBase
    {
        CalificacionPendiente _calificacionPendiente;
        int _calificacion;
        string _comentarios;

        #region Propiedades        

        public CalificacionPendiente CalificacionPendiente
        {
            get => _calificacionPendiente;
            set
            {
                _calificacionPendiente = value;
                RaisePropertyChanged("CalificacionPendiente");
            }
        }

        /// <summary>
        /// Starts at 0 and is posted as is, so a rating the view never sets is sent as 0.
        /// </summary>
        public int Calificacion
        {
            get => _calificacion;
            set
            {
                _calificacion = value;
                RaisePropertyChanged("Calificacion");
            }
        }

        public string Comentarios
        {
            get => _comentarios;
            set
            {
                _comentarios = value;
                RaisePropertyChanged("Comentarios");
            }
        }

        #endregion

        public CalificacionViewModel(CalificacionPendiente calificacionPendiente)
        {
            CalificacionPendiente = calificacionPendiente;
        }

        public async Task Guardar()
        {
            IsLoading = true;
            CalificacionModel model = new CalificacionModel();
            // CalificacionPendiente must not be null here, because its IdRutaCliente is read for
            // the post.
            var result = await model.PostAsync(CalificacionPendiente.IdRutaCliente, Calificacion, Comentarios);

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    //If any error received.
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // The message carries true as its argument to subscribers of "Calificado"
                    // registered for this sender type.
                    MessagingCenter.Send(this, "Calificado", true);
                }
                IsLoading = false;
            });

        }

        #region Commands
        public RelayCommand GuardarCommand
            => new RelayCommand(async () =>
            {
                // Guardar is not awaited, so the command returns before the post finishes.
                // IsLoading disables bound controls meanwhile.
                Guardar();

            });
        #endregion

    }
}
