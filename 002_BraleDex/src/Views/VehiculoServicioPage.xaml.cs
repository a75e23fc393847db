/*
 * Shows one TransporteServicio on a page: the view model built from it becomes the binding
 * context, taps on two stacks open the phone dialer and a maps app, and the map gets a pin for the
 * vehicle. The map opens at a fixed default position and zoom, then after a one-second delay it
 * moves to the vehicle when a latitude is present. All handlers read from _vm.Transporte, so _vm
 * must be assigned before InicializarMapa runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BraleDex.ViewModel;
using Xamarin.Forms.GoogleMaps;
using BraleDex.Entities;
using BraleDex.Views.Common;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiculoServicioPage : ContentPage
    {

        VehiculoServicioViewModel _vm;

        readonly string _lineColor = "#fd3f6a";
        readonly double _defaultLatitud = 19.432601;
        readonly double _defaultLongitud = -99.133342;
        readonly double _minZoomLevel = 8;
        readonly double _defaultZoomLevel = 12;

        public VehiculoServicioPage(TransporteServicio transporte)
        {
            InitializeComponent();

            _vm = new VehiculoServicioViewModel(Navigation, transporte);
            BindingContext = _vm;

            TapGestureRecognizer StackTelefonoConductorTapGesture = new TapGestureRecognizer(TelefonoConductorTapped);
            StackTelefonoConductor.GestureRecognizers.Add(StackTelefonoConductorTapGesture);

            TapGestureRecognizer StackDireccionDestinoTapGesture = new TapGestureRecognizer(DireccionEstacionMapsTapped);
            StackDireccionDestino.GestureRecognizers.Add(StackDireccionDestinoTapGesture);

            // Called without awaiting (async void), so the constructor returns before the delay
            // and the pin placement finish.
            InicializarMapa();
        }

        async void InicializarMapa()
        {
            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);
            map.UiSettings.ZoomControlsEnabled = false;
            map.UiSettings.MapToolbarEnabled = true;

            await Task.Delay(1000);

            // A null or zero latitude counts as no position, so the map stays at the default view;
            // a null longitude becomes 0 through GetValueOrDefault.
            if(_vm.Transporte.Latitud !=null && _vm.Transporte.Latitud != 0)
            {
                Pin pin = new Pin
                {
                    Type = PinType.SavedPin,
                    Label = _vm.Transporte.Nombre,
                    Address = _vm.Transporte.NombreConductor,
                    Position = new Position((double)_vm.Transporte.Latitud, _vm.Transporte.Longitud.GetValueOrDefault()),
                    IsDraggable = false,
                };

                map.Pins.Add(pin);

                // Zooms to 14, closer than the default of 12.
                await map.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position((double)_vm.Transporte.Latitud, _vm.Transporte.Longitud.GetValueOrDefault()), 14));
            }
        }

        async void TelefonoConductorTapped(View view)
        {
            // The phone number is inserted into the tel: URI as-is.
            Device.OpenUri(new Uri(string.Format("tel:{0}", _vm.Transporte.TelefonoConductor)));
        }

        async void DireccionEstacionMapsTapped(View view)
        {
            var uri = string.Empty;
            // Only iOS and Android assign a maps host here.
            Device.OnPlatform(
                iOS: () => { uri = "http://maps.apple.com/maps"; },
                Android: () => { uri = "http://maps.google.com/maps"; }
            );

            // Invariant formatting keeps '.' as the decimal separator in every culture, so 19.5
            // and -99.1 give q=19.5,-99.1 rather than a comma-decimal form.
            Device.OpenUri(new Uri(FormattableString.Invariant($"{uri}?q={_vm.Transporte.DestinoLatitud},{_vm.Transporte.DestinoLongitud}")));
        }
    }
}
