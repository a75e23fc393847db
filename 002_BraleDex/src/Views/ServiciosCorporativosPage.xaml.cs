/*
 * Binds the page to a new view model and shows a label only while the view model's Servicios
 * sequence is empty, checked each time that property reports a change; tapping a list item opens a
 * modal detail page for it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Helpers;
using BraleDex.Entities;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiciosCorporativosPage : ContentPage
    {
        ServiciosCorporativosViewModel _vm;

        public ServiciosCorporativosPage()
        {
            InitializeComponent();
            _vm = new ServiciosCorporativosViewModel();
            // The handler only runs when the view model raises a change, so the label's visibility
            // stays as it is until Servicios is first reported changed.
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_vm.Servicios))
            {

                // Count() enumerates the sequence: zero items, as in an empty result, shows the
                // label, and one or more hides it.
                if (_vm.Servicios.Count() == 0)
                {
                    LabelListServicios.IsVisible = true;
                }
                else
                {
                    LabelListServicios.IsVisible = false;
                }
            }
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The list's items must be ServicioCorporativo instances, or this cast throws.
            var servicio = (ServicioCorporativo)e.Item;
            Navigation.PushModalAsync(new DetalleServicioPage(servicio));
        }
    }
}
