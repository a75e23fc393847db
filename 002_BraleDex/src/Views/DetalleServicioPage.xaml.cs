/*
 * Shows a corporate service's details by binding the page to a view model built from that service.
 * Tapping a transport row opens that row's vehicle page modally, but only while the current time
 * is within the service's start and end dates.
 */
using System;
using System.ComponentModel;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleServicioPage : ContentPage
    {
        DetalleServicioViewModel _vm;

        public DetalleServicioPage(ServicioCorporativo servicio)
        {
            InitializeComponent();
            _vm = new DetalleServicioViewModel(servicio);
            // Bindings in the XAML resolve against this view model.
            this.BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           
        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var transporteservicio = (TransporteServicio)e.Item;

            // Both date bounds are inclusive and use local time, and a tap outside that window
            // does nothing.
            if(DateTime.Now >= _vm.Servicio.FechaInicio && DateTime.Now <= _vm.Servicio.FechaFin)
                Navigation.PushModalAsync(new VehiculoServicioPage(transporteservicio));
        }
    }
}
