/*
 * Shows the service vehicles as pins on a styled Google map, fed by a view model whose change
 * notifications drive a picker and the markers. When the vehicle list changes, the picker is
 * refilled with an all-vehicles entry followed by each name, and the pins are rebuilt. Rebuilding
 * the pins also records a coordinate box in four fields, which the picker handler reuses to frame
 * every vehicle again. Picking a single vehicle instead zooms close to its position, and a close
 * notification pops the modal page.
 */
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Hubs;
using BraleDex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiculosServicioPage : ContentPage
    {
        /// <summary>
        /// Built with this page's Navigation, and its PropertyChanged event is the only way list
        /// and close changes reach the page.
        /// </summary>
        private VehiculosServicioViewModel _vm;
        private double _defaultLatitud = 19.432601;
        private double _defaultLongitud = -99.133342;
        private double _minZoomLevel = 8;
        private double _defaultZoomLevel = 12;

        /// <summary>
        /// Box around all pins from the last rebuild. Despite the names, north and south hold the
        /// largest and smallest longitude, and east and west hold the largest and smallest
        /// latitude.
        /// </summary>
        private double north = 0;
        private double south = 0;
        private double west = 0;
        private double east = 0;

        public VehiculosServicioPage()
        {
            InitializeComponent();
            _vm = new VehiculosServicioViewModel(Navigation);
            // Opens at the fixed default point and zoom until the first list arrives and the
            // camera is refitted.
            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);
            map.UiSettings.ZoomControlsEnabled = false;

            _vm.PropertyChanged += _vm_PropertyChanged;

            MapStyle();
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Index 0 of the picker is the all-vehicles entry, so index n refers to Transportes[n
            // - 1].
            if (e.PropertyName == nameof(_vm.Transportes))
            {
                List<string> lst = new List<string>();
                lst.Add("Todos los vehiculos");
                lst.AddRange(_vm.Transportes.Select(x => x.Nombre));
                PickerVehiculos.ItemsSource = lst;
                PickerVehiculos.SelectedIndex = 0;

                ActualizarMarkers();
            }

            if(e.PropertyName == nameof(_vm.Close))
            {
                // The pop is not awaited.
                Navigation.PopModalAsync();
            }
        }

        private void UbicacionesHub_OnCambioUbicacion(object sender, CambioUbicacionEventArgs e)
        {
            // Copies the new coordinates and time onto every vehicle whose IdTransporte matches,
            // and redraws all pins for each match.
            if (_vm.Transportes != null)
            {
                foreach (UbicacionTransporte transporte in _vm.Transportes)
                {
                    if (e.Ubicacion.IdTransporte == transporte.IdTransporte)
                    {
                        transporte.Latitud = e.Ubicacion.Latitud;
                        transporte.Longitud = e.Ubicacion.Longitud;
                        transporte.FechaUbicacion = e.Ubicacion.FechaUbicacion;

                        ActualizarMarkers();
                    }
                }
            }
        }

        private async void ActualizarMarkers()
        {
            // Clears pins and polylines first, so each call rebuilds the map from the current list
            // instead of adding to it.
            map.Polylines.Clear();
            map.Pins.Clear();
            if (_vm.Transportes != null)
            {
                // The box starts at the first vehicle so that min and max compare against real
                // values. An empty list leaves all four at 0.
                north = _vm.Transportes.FirstOrDefault()?.Longitud ?? 0;
                south = _vm.Transportes.FirstOrDefault()?.Longitud ?? 0;
                west = _vm.Transportes.FirstOrDefault()?.Latitud ?? 0;
                east = _vm.Transportes.FirstOrDefault()?.Latitud ?? 0;

                foreach (var transporte in _vm.Transportes)
                {
                    Pin pin = new Pin
                    {
                        Type = PinType.Place,
                        Label = transporte.Nombre,
                        Address = transporte.Placa ?? "",
                        Position = new Position(transporte.Latitud ?? 0, transporte.Longitud ?? 0),
                        IsDraggable = false,
                    };

                    map.Pins.Add(pin);

                    if ((transporte.Longitud ?? 0) > north)
                        north = transporte.Longitud ?? 0;
                    if ((transporte.Longitud ?? 0) < south)
                        south = transporte.Longitud ?? 0;
                    if ((transporte.Latitud ?? 0) > east)
                        east = transporte.Latitud ?? 0;
                    if ((transporte.Latitud ?? 0) < west)
                        west = transporte.Latitud ?? 0;
                }

                // Position takes latitude then longitude, so west/south is the minimum corner and
                // east/north the maximum. Example: vehicles at (19.40, -99.20) and (19.50, -99.10)
                // give a box from (19.40, -99.20) to (19.50, -99.10), padded by 50.
                await map.MoveCamera(CameraUpdateFactory.NewBounds(new Bounds(new Position(west, south), new Position(east, north)), 50));
            }
        }

        private void MapStyle()
        {
            // Uses single-quoted JSON. It tints every feature toward #e7ecf0, hides points of
            // interest and transit, lowers road saturation by 70, and simplifies water and lowers
            // its saturation by 60.
            string mapStyle = @"[
                {
                    'featureType': 'all',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'hue': '#e7ecf0'
                        }
                    ]
                },
                {
                    'featureType': 'poi',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'off'
                        }
                    ]
                },
                {
                    'featureType': 'road',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'saturation': -70
                        }
                    ]
                },
                {
                    'featureType': 'transit',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'off'
                        }
                    ]
                },
                {
                    'featureType': 'water',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'simplified'
                        },
                        {
                            'saturation': -60
                        }
                    ]
                }
            ]";

            map.MapStyle = Xamarin.Forms.GoogleMaps.MapStyle.FromJson(mapStyle);
        }

        private async void PickerVehiculos_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Reuses the box from the last rebuild rather than recomputing it, so it reflects the
            // pins as last drawn.
            if(PickerVehiculos.SelectedIndex == 0)
            {
                await map.MoveCamera(CameraUpdateFactory.NewBounds(new Bounds(new Position(west, south), new Position(east, north)), 50));
            }
            else
            {
                // Example: SelectedIndex 3 selects Transportes[2]. The camera then centres on it
                // at zoom 18, with a missing coordinate read as 0.
                UbicacionTransporte transp = _vm.Transportes[PickerVehiculos.SelectedIndex - 1];

                await map.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(transp.Latitud ?? 0, transp.Longitud ?? 0), 18));
            }
        }
    }
}
