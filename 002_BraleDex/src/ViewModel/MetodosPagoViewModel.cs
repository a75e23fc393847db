/*
 * Backs the payment-methods screen: it loads the user's saved methods into a bindable list, adds a
 * card or a PayPal account, deletes a method, or makes one the main one. Every server call goes
 * through a model object that returns a RootObject with an Error flag. Each result is handled
 * inside Device.BeginInvokeOnMainThread: an error shows an alert, and success updates the list or
 * the Settings flags. Delete and set-main ask for confirmation first and, on success, read the
 * list again through Buscar.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class MetodosPagoViewModel : VellaroViewModelBase
    {
        #region Properties
        private ObservableCollection<MetodoPago> _metodosPago;
        /// <summary>
        /// Replacing the whole collection raises a change notice so bound views switch to the new
        /// instance; items added later notify through the collection itself.
        /// </summary>
        public ObservableCollection<MetodoPago> MetodosPago
        {
            get { return _metodosPago; }
            set
            {
                _metodosPago = value;
                RaisePropertyChanged(nameof(MetodosPago));
            }
        }

        /// <summary>
        /// Set by the view to run script in its web page; NuevaTarjeta calls it without a null
        /// check, so it must be assigned before a card is added.
        /// </summary>
        public Func<string, Task<string>> EvaluateJavascript
        {
            get;
            set;
        }

        public bool HasPayPal { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Starts the first load without awaiting it, so the constructor returns with an empty list
        /// that fills when the server answers.
        /// </summary>
        public MetodosPagoViewModel()
        {
            MetodosPago = new ObservableCollection<MetodoPago>();
            Buscar();
        }
        #endregion

        #region Methods
        public async Task Buscar()
        {
            IsLoading = true;
            // The list is emptied before the request, so a reload never shows the old entries next
            // to the new ones.
            MetodosPago = new ObservableCollection<MetodoPago>();
            var model = new MetodosPagoModel();
            RootObject<List<MetodoPago>> result = await model.GetListAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // Follows the reloaded list, so a deleted PayPal account no longer counts.
                    HasPayPal = result.Result.Any(x => x.IsPaypal);
                    foreach (var pago in result.Result)
                    {
                        MetodosPago.Add(pago);
                    }
                }

                IsLoading = false;
            });
        }

        /// <summary>
        /// Callers can't await this async void method; the outcome reaches them only through the
        /// alert or the Completed notice.
        /// </summary>
        public async void NuevaTarjeta(Tarjeta tarjeta)
        {
            IsLoading = true;
            // Reads the device session id from the page's hidden field with a jQuery expression;
            // the script result comes back wrapped in quotes.
            string res = await EvaluateJavascript("$('#deviceSessionId').val();");
            // Strips the quotes, so a result of "abc" with its quote marks becomes abc.
            var deviceSessionId = res.Replace("\"", "");
            var model = new TarjetaModel();
            RootObject<int> result = await model.PostAsync(tarjeta, deviceSessionId);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    Settings.MetodoPago = true;
                    // No property named Completed exists in this class; PropertyChanged listeners
                    // can watch for this name to learn the card was added.
                    RaisePropertyChanged("Completed");
                }
                IsLoading = false;
            });
        }

        /// <summary>
        /// Sends the PayPal code to the server; success sets both the payment-method and PayPal
        /// flags and raises the same Completed notice as a card.
        /// </summary>
        public async void NuevoPaypal(string code)
        {
            IsLoading = true;
            var model = new MetodosPagoModel();
            RootObject<int> result = await model.PostAsync(code);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    Settings.MetodoPago = true;
                    Settings.Paypal = true;
                    RaisePropertyChanged("Completed");
                }
                IsLoading = false;
            });
        }

        /// <summary>
        /// Asks for confirmation with strings from the app resource file in the current culture;
        /// answering No returns before any loading state or request.
        /// </summary>
        public async Task Eliminar(long idMetodoPago)
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmar", ci), resmgr.GetString("EliminarMetodoPago", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
            if (!result)
            {
                return;
            }
            IsLoading = true;
            var model = new MetodosPagoModel();
            RootObject<bool> response = await model.DeleteAsync(idMetodoPago);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", response.ErrorDescription, "Ok");
                }
                else
                {
                    // The list is reloaded from the server instead of removing the item locally,
                    // which also recomputes HasPayPal.
                    await Buscar();
                }
                IsLoading = false;
            });
        }

        /// <summary>
        /// Same flow as Eliminar, but it sends PutAsync with the id and true, then reloads so the
        /// new main method shows.
        /// </summary>
        public async Task Principal(long idMetodoPago)
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmar", ci), resmgr.GetString("AsignarMetodoPagoPrincipal", ci), resmgr.GetString("Si", ci), resmgr.GetString("No", ci));
            if (!result)
            {
                return;
            }
            IsLoading = true;
            var model = new MetodosPagoModel();
            RootObject<bool> response = await model.PutAsync(idMetodoPago, true);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", response.ErrorDescription, "Ok");
                }
                else
                {
                    await Buscar();
                }
                IsLoading = false;
            });
        }
        #endregion

        #region Relay Command
        /// <summary>
        /// Each read builds a new command; the bound id goes straight to Eliminar, and
        /// PrincipalCommand below does the same for Principal.
        /// </summary>
        public RelayCommand<long> EliminarCommand
        {
            get { return new RelayCommand<long>(async (id)=> await Eliminar(id)); }
        }

        public RelayCommand<long> PrincipalCommand
        {
            get { return new RelayCommand<long>(async (id) => await Principal(id)); }
        }
        #endregion
    }
}
