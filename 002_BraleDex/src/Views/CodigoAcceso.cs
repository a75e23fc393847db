using System;
using System.Reflection;
using System.Resources;
using GalaSoft.MvvmLight;
using Plugin.Multilingual;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigoAcceso : ContentPage
    {
        private CodigoAccesoViewModel _vm;

        public CodigoAcceso()
        {
            // Hidden bar keeps the system back button off this page.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            _vm = new CodigoAccesoViewModel();
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
        }

        /// <summary>
        /// Once the page has left the screen the countdown runs out without waiting or closing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.Activo = false;
        }

        /// <summary>
        /// async void because it is an event handler; the awaits run on after PropertyChanged
        /// returns, so exceptions from DisplayAlert or PopModalAsync cannot reach the view model.
        /// </summary>
        private async void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Close")
            {
                // A "Close" raised while Activo is false leaves the page open with no notice.
                if (_vm.Activo)
                {
                    // The resource name must match the embedded AppResources in the assembly
                    // holding TranslateExtension, or GetString returns null.
                    var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                    var ci = CrossMultilingual.Current.CurrentCultureInfo;
                    await DisplayAlert(resmgr.GetString("CodigoAcceso", ci), resmgr.GetString("CodigoAccesoError", ci), "OK");
                    await Navigation.PopModalAsync();
                }
            }
            // "CloseError" pops straight away, without a notice.
            if (e.PropertyName == "CloseError")
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
