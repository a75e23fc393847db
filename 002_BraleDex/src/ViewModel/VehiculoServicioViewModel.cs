/*
 * Shows one service vehicle and lets the user change its destination. Direccion opens an
 * address-search page modally. When that page reports completion, the chosen location is posted to
 * the server and, if accepted, copied into Transporte's destination fields. The push and the pop
 * both go through Navigation, so it must be the navigation that owns the modal stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using BraleDex.Entities;
using BraleDex.Models;
using BraleDex.Views;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class VehiculoServicioViewModel : VellaroViewModelBase
    {

        public TransporteServicio Transporte { get; set; }
        public INavigation Navigation { get; set; }

        public System.Windows.Input.ICommand DireccionCommand { get; set; }

        public VehiculoServicioViewModel(INavigation navigation, TransporteServicio transporte)
        {
            this.Navigation = navigation;
            this.Transporte = transporte;
            RaisePropertyChanged("Transporte");
            DireccionCommand = new Command(async () => await Direccion());
        }


        public async Task Direccion()
        {

            var page = new BusquedaDireccionPage();

            // If a page of the same type is already on either stack, no new one is pushed, so
            // repeated taps cannot stack several search pages.
            var isAlreadyOnStack = Navigation.NavigationStack.Any(x => x.GetType() == page.GetType());
            var isAlreadyOnModalStack = Navigation.ModalStack.Any(x => x.GetType() == page.GetType());

            if (!isAlreadyOnStack && !isAlreadyOnModalStack)
            {

                page.RegistroCompletado += async (object sender, EventArgs e) =>
                {

                    IsLoading = true;

                    // Ubicacion is read before the page is popped, and the post is skipped when it
                    // is null.
                    var ubicacion = page.Ubicacion;

                    await this.Navigation.PopModalAsync();

                    if (ubicacion != null)
                    {

                        ServicioCorporativoModel model = new ServicioCorporativoModel();

                        var result = await model.PostAsync(Transporte.IdTransporte, Transporte.IdServicioCorporativo, ubicacion.Latitud, ubicacion.Longitud, ubicacion.Direccion);

                        // The result is handled on the main thread because it shows an alert and
                        // updates a bound property.
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            if (result.Error)
                            {
                                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                            }
                            else
                            {

                                // Transporte changes only when the server accepted the update. The
                                // property itself is not reassigned, so the change notification is
                                // raised by hand.
                                Transporte.DestinoLatitud = ubicacion.Latitud;
                                Transporte.DestinoLongitud = ubicacion.Longitud;
                                Transporte.DestinoDireccion = ubicacion.Direccion;

                                RaisePropertyChanged("Transporte");

                            }


                            IsLoading = false;

                        });

                    }

                };

                // Opened modally: its header's arrow closes it the same way.
                page.FindByName<Views.Common.MainLabelNavigation>("navegacion").IsModal = true;
                await this.Navigation.PushModalAsync(page);

            }

        }

    }
}
