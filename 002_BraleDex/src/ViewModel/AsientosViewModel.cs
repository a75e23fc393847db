/*
 * Loads seat data for one route segment, lets the user pick special needs, and books the trip once
 * the user confirms. The constructor stores the three route ids and starts Buscar. Buscar fills
 * Asientos, Metodo and CaracteristicaSelection on the main thread. FinalizarCommand asks for
 * confirmation and then calls GuardarViaje, which posts the booking. If the server reports
 * "ReingresarCredenciales", GuardarViaje asks PayPal for future-payment consent and passes the
 * returned code to EditarPayPal. A successful booking is broadcast as "NuevoViaje", and IsLoading
 * from the base class brackets every server call.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Views.Common;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class AsientosViewModel : VellaroViewModelBase
    {
        Asientos _asientos;
        MetodoPago _metodo;
        string _comentarios;
        long _idRutaDia;
        /// <summary>
        /// These three ids are passed unchanged to both the seat query and the booking post, so
        /// they must describe the same segment for both calls.
        /// </summary>
        long _idRutaPuntoDiaInicio;
        long _idRutaPuntoDiaDestino;

        CaracteristicaSelection _caracteristicaSelection;

        #region Propiedades

        public MetodoPago Metodo
        {
            get => _metodo;
            set
            {
                _metodo = value;
                RaisePropertyChanged("Metodo");
            }
        }

        public Asientos Asientos
        {
            get => _asientos;
            set
            {
                _asientos = value;
                RaisePropertyChanged("Asientos");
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

        public CaracteristicaSelection CaracteristicaSelection
        {
            get => _caracteristicaSelection;
            set
            {
                _caracteristicaSelection = value;
                RaisePropertyChanged("CaracteristicaSelection");
            }
        }

        #endregion

        public AsientosViewModel(long idRutaDia, long idRutaPuntoDiaInicio, long idRutaPuntoDiaDestino)
        {
            _idRutaDia = idRutaDia;
            _idRutaPuntoDiaInicio = idRutaPuntoDiaInicio;
            _idRutaPuntoDiaDestino = idRutaPuntoDiaDestino;

            // Buscar is not awaited, so the constructor returns before any data arrives. Asientos
            // and CaracteristicaSelection stay null until the main-thread callback runs, which is
            // why GuardarViaje checks them.
            Buscar();
        }

        #region Metodos

        public async Task Buscar()
        {
            // The culture is read once when the search starts, and the special-needs texts below
            // use it even if the language changes while the request is running.
            ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            IsLoading = true;
            AsientosModel model = new AsientosModel();
            var result = await model.GetAsync(_idRutaDia, _idRutaPuntoDiaInicio, _idRutaPuntoDiaDestino);

            // Property changes and the alert run on the main thread, so bound views are updated
            // from the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    //If any error received.
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    Asientos = result.Result;
                    // The seat count always starts at one here, replacing whatever the server
                    // sent.
                    Asientos.AsientosSeleccionados = 1;
                    Metodo = Asientos.Metodo;
                    // The card has a fixed IdCaracteristica of 1 and multiple-choice mode. Its
                    // options are the server's NecesidadesEspeciales, and its selected list starts
                    // empty, so a booking without any choice sends no ids.
                    CaracteristicaSelection = new CaracteristicaSelection()
                    {
                        Caracteristica = new Caracteristica
                        {
                            IdCaracteristica = 1,
                            Nombre = resmgr.GetString("NecesidadesEspeciales", ci),
                            Descripcion = resmgr.GetString("SelecciónDeNecesidadesEspeciales", ci),
                            SeleccionMultiple = true,
                            Caracteristicas = Asientos.NecesidadesEspeciales
                        },
                        Mode = SelectionCardMode.Multiple,
                        CaracteristicasSeleccionadas = new List<Caracteristica>(),
                        CaracteristicaInicial = new Caracteristica(),
                        CaracteristicaFinal = new Caracteristica()
                    };
                }
                // This runs on both branches. After an error Asientos stays null, so a later
                // GuardarViaje returns without posting.
                IsLoading = false;
            });

        }

        public async Task GuardarViaje()
        {
            // Seats that failed to load (their error was shown) leave nothing to book.
            if (Asientos == null || CaracteristicaSelection == null)
                return;

            // Stays empty when the card has no selection list, so the post always receives a list
            // rather than null.
            List<int> necesidadesEspeciales = new List<int>();
            if (CaracteristicaSelection.CaracteristicasSeleccionadas != null)
                necesidadesEspeciales = CaracteristicaSelection.CaracteristicasSeleccionadas.Select(x => x.IdCaracteristica).ToList();


            IsLoading = true;
            ViajeModel model = new ViajeModel();

            // Decimal.Round with two places rounds halves to even, for example 12.345 becomes
            // 12.34 and 12.355 becomes 12.36.
            var tarifaTotal = Decimal.Round(Asientos.TarifaTotal, 2);

            // The payment method comes from the loaded seats. A missing IdMetodoPago is sent as 0.
            var result = await model.PostAsync(_idRutaDia, _idRutaPuntoDiaInicio, _idRutaPuntoDiaDestino, Asientos.AsientosSeleccionados, Metodo.IdMetodoPago.GetValueOrDefault(), tarifaTotal, Asientos.IdTarifa, Comentarios, necesidadesEspeciales);

            if (result.Error)
            {
                //If any error received.
                if(result.ErrorDescription == "ReingresarCredenciales")
                {
                    //Mostrar mensaje de error para reingresar las credenciales.
                    ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                    CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                    await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ErrorConLasCredencialesIntenteloDeNuevo", ci), "Ok");
                    // Only Error and Successful are handled below. Any other status returned by
                    // the PayPal request ends the flow without a message.
                    FuturePaymentsResult resultPayPal = await CrossPayPalManager.Current.RequestFuturePayments();
                    
                    if (resultPayPal.Status == PayPalStatus.Error)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", resultPayPal.ErrorMessage, "Ok");
                    }
                    else if (resultPayPal.Status == PayPalStatus.Successful)
                    {
                        // The new authorization code is stored against the same payment method.
                        // The booking is not retried here, and the user has to confirm again.
                        await EditarPayPal(Metodo.IdMetodoPago.GetValueOrDefault(), resultPayPal.ServerResponse.Response.Code);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
            }
            else
            {
                ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Correcto", ci),
                                                                resmgr.GetString("ViajeApartadoExitosamente", ci),
                                                                resmgr.GetString("Ok", ci));
                // Subscribers registered for "NuevoViaje" with this view model type as sender are
                // told a trip was booked.
                MessagingCenter.Send(this, "NuevoViaje");
            }

            // This runs after every branch, including the PayPal path, and clears the busy state
            // that EditarPayPal sets but does not reset itself.
            IsLoading = false;
        }
        /// <summary>
        /// Uppercases only the first character with the current culture, for example "viaje"
        /// becomes "Viaje". Null or empty input throws ArgumentException.
        /// </summary>
        public static String FirstCharToUpper(String input)
        {
            if (String.IsNullOrEmpty(input))
                throw new ArgumentException("ARGH!");
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        public async Task EditarPayPal(long idMetodoPago, string code)
        {
            // Set here but not cleared in this method. GuardarViaje resets it after this call
            // returns.
            IsLoading = true;
            MetodosPagoModel model = new MetodosPagoModel();

            var result = await model.PostAsync(idMetodoPago, code);

            if (result.Error)
            {
                //If any error received.
                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Correcto", "Tus credenciales fueron actualizadas, puedes volver a intentar reservar tu viaje.", "OK");
            }
        }

        #endregion

        #region ICommands

        /// <summary>
        /// A new command object is built on every read of this property. Answering No ends the
        /// lambda without any server call.
        /// </summary>
        public RelayCommand FinalizarCommand
            => new RelayCommand(async () =>
            {
                ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
                var answer = await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmar", ci),
                                                                             resmgr.GetString("DeseaApartaEsteViaje", ci),
                                                                             resmgr.GetString("Si", ci),
                                                                             resmgr.GetString("No", ci));
                if (answer)
                {
                    await GuardarViaje();
                }
            });

        #endregion

    }
}
