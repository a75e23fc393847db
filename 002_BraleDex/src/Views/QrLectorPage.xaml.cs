/*
 * Drives an access-code reader screen. The user picks an event, then a venue, then a session from
 * chained pickers, and enters codes either by typing them or by scanning them with the camera. The
 * view model loads each catalogue and raises property changes. This page turns those changes into
 * picker items, and it maps each picker index back to the view model's lists. Codes from both
 * input paths go to `EnterCode`, and the view model's result properties trigger an alert or
 * refocus the text field.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;
using BraleDex.ViewModel;
using BraleDex.Views.Shared;
using System.Collections.Generic;
using BraleDex.Entities;
using BraleDex.Views.Common;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode.Internal;
using BraleDex.Resources;
using Microsoft.AppCenter.Crashes;
using BraleDex.Helpers;
using ZXing;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrLectorPage
    {
        /// <summary>
        /// Created once per page. It serves as the binding context and as the only source of the
        /// change notifications handled below.
        /// </summary>
        private QrLectorViewModel _vm;

        public QrLectorPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new QrLectorViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
            // Attached after `InitializeComponent`, because the named `TxtCode` control exists
            // only once that call has run.
            TxtCode.Completed += TxtCodeOnCompleted;
        }

        private async void TxtCodeOnCompleted(object sender, EventArgs eventArgs)
        {
            _vm.EnterCode(TxtCode.Text);
            // The text is handed over before the field is cleared, which leaves the field empty
            // for the next code.
            TxtCode.Text = "";
        }

        private async void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Eventos")
            {
                // Names are added in list order, so picker item i always names `Eventos[i]`; the
                // selection handler relies on this to map an index back.
                foreach (LectorCatalogo evento in _vm.Eventos)
                {
                    EventosPicker.Items.Add(evento.Nombre);
                }
            }

            // Each load of venues or sessions replaces the names the picker held.
            if (e.PropertyName == "Sedes")
            {
                SedesPicker.Items.Clear();
                foreach (LectorCatalogo sede in _vm.Sedes)
                {
                    SedesPicker.Items.Add(sede.Nombre);
                }
            }

            if (e.PropertyName == "Sesiones")
            {
                SesionesPicker.Items.Clear();
                foreach (LectorCatalogo sesion in _vm.Sesiones)
                {
                    SesionesPicker.Items.Add(sesion.Nombre);
                }
            }

            if (e.PropertyName == "CloseError")
            {
                // Refocusing lets the next code be typed without tapping the field again.
                TxtCode.Focus();
            }

            // The server registered the code: shown as a scan that fails shows access denied.
            if (e.PropertyName == "CodigoCorrecto")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.LectorQR,
                    AppResources.AccesoAutorizado, "OK");
            }
        }

        private void EventosPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index reads straight from `Eventos`, and `BuscarSedes` then loads the
            // venues whose change refills `SedesPicker`.
            _vm.SelectedEvento = _vm.Eventos[EventosPicker.SelectedIndex];
            _vm.BuscarSedes();
        }

        private void SedesPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the picker for a new load leaves it, and the view model, with no venue.
            if (SedesPicker.SelectedIndex == -1)
            {
                _vm.SelectedSede = null;
                return;
            }
            // For example, picking the third name sets `SelectedSede` to `Sedes[2]`, and
            // `BuscarSesiones` then loads that venue's sessions.
            _vm.SelectedSede = _vm.Sedes[SedesPicker.SelectedIndex];
            _vm.BuscarSesiones();
        }

        private void SesionesPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (SesionesPicker.SelectedIndex == -1)
            {
                _vm.SelectedSesion = null;
                return;
            }
            _vm.SelectedSesion = _vm.Sesiones[SesionesPicker.SelectedIndex];
        }

        private async void RoundedButton_OnClicked(object sender, EventArgs e)
        {
            // Both of these are captured now so the scan callback can show its error text in the
            // app's current language.
            var resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources",
                typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            // Turns off auto-rotation, has the reader try harder on each frame, and limits
            // recognition to EAN-8, EAN-13 and QR codes.
            var options = new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                TryHarder = true,
                PossibleFormats = new List<BarcodeFormat>
                    {BarcodeFormat.EAN_8, BarcodeFormat.EAN_13, BarcodeFormat.QR_CODE}
            };
            var scanPage = new ZXingScannerPage(options);
            scanPage.InternalChildren.Add(new MainLabelNavigation {IsModal = true});
            await Navigation.PushModalAsync(scanPage);
            // The handler is attached only after the modal push has completed.
            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops at the first result, so later frames don't raise more results
                // while this one is handled.
                scanPage.IsScanning = false;
                // The result may arrive off the UI thread, and navigation and alerts must run on
                // the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var code = result.Text.ToString();
                        // The scanner is closed before the code is submitted, so any alert from
                        // the view model appears over the main page.
                        await Navigation.PopModalAsync();
                        await _vm.EnterCode(code);
                    }
                    catch (Exception)

                    {
                        // A failure in reading the text, closing the scanner or submitting the
                        // code shows the localized `AccesoDenegado` message.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error",
                            resmgr.GetString("AccesoDenegado", ci),
                            "OK");
                    }
                });
            };
        }
    }
}
