/*
 * Shows one trip-history entry in a modal page, bound to a view model built from the trip id. When
 * the view model raises "Cancelado", the page records the cancellation and pops itself. On
 * disappearing, it broadcasts "PageClosed" through MessagingCenter with that flag, so listeners
 * learn whether the trip was cancelled. The cancel button asks for confirmation in the current
 * language first, and two tap handlers open the platform map app at the trip's start or end point.
 */
using BraleDex.Helpers;
using BraleDex.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoViajePage : ContentPage
    {
        private HistoricoViajesViewModel _vm;
        /// <summary>
        /// Stays false unless the view model raises "Cancelado"; it becomes the payload of the
        /// "PageClosed" message.
        /// </summary>
        private bool _cancelado = false;

        /// <summary>
        /// Creates neither a view model nor a binding context; only the id overload sets both.
        /// </summary>
        public HistoricoViajePage()
        {
            InitializeComponent();
        }

        public HistoricoViajePage(long id)
        {
            this.InitializeComponent();
            _vm = new HistoricoViajesViewModel(id);

            // This handler is what turns a cancellation in the view model into closing this page.
            _vm.PropertyChanged += VmOnPropertyChanged;

            this.BindingContext = _vm;

        }

        protected override void OnDisappearing()
        {
            // Runs on every disappearance, including the pop after a cancellation, so listeners
            // get true in that case and false otherwise.
            MessagingCenter.Send(this, "PageClosed", _cancelado);

            base.OnDisappearing();
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Cancelado")
            {
                _cancelado = true;
                Navigation.PopModalAsync();
            }
        }

        private async void GradientButtonSec_OnClicked(object sender, EventArgs e)
        {
            // Dialog texts come from the app resource set, using the culture chosen in the
            // multilingual plugin.
            var resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources",
                    typeof(TranslateExtension).GetTypeInfo().Assembly);

            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            var answer = await App.Current.MainPage.DisplayAlert(resmgr.GetString("Confirmación", ci),
                                                                 resmgr.GetString("DeseaCancelarViaje", ci),
                                                                 resmgr.GetString("Si", ci),
                                                                 resmgr.GetString("No", ci));

            // DisplayAlert returns true only for the "Si" button, so "No" leaves the trip as it
            // is.
            if (answer)
            {
                _vm.CancelarViaje();
            }

        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            string uri = string.Empty;

            Device.OnPlatform(
            iOS: () =>
            {
                uri = "http://maps.apple.com/maps";
            },
            Android: () =>
            {
                uri = "http://maps.google.com/maps";
            });

            // InvariantCulture keeps a dot as the decimal sign, e.g. -12.05 rather than -12,05, so
            // the comma still separates latitude from longitude.
            Device.OpenUri(new Uri(
               string.Format(CultureInfo.InvariantCulture, "{0}?q={1},{2}", uri, _vm.HistoricoViaje.LatitudInicio, _vm.HistoricoViaje.LongitudInicio)));

        }

        /// <summary>
        /// Same as the start-point handler, but uses the trip's end coordinates.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            string uri = string.Empty;

            Device.OnPlatform(
            iOS: () =>
            {
                uri = "http://maps.apple.com/maps";
            },
            Android: () =>
            {
                uri = "http://maps.google.com/maps";
            });

            Device.OpenUri(new Uri(
               string.Format(CultureInfo.InvariantCulture, "{0}?q={1},{2}", uri, _vm.HistoricoViaje.LatitudFin, _vm.HistoricoViaje.LongitudFin)));


        }
    }
}
