/*
 * Shows a rating screen for one pending rating: the page binds to a view model built from it and,
 * when leaving, broadcasts a "Calificado" message carrying false from that view model.
 */
using BraleDex.Entities;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionPage : ContentPage {
        private CalificacionViewModel _vm;
        public CalificacionPage(CalificacionPendiente calificacionPendiente) {
            InitializeComponent();
            _vm = new CalificacionViewModel(calificacionPendiente);
            BindingContext = _vm;
        }

        protected override void OnDisappearing(){
            // This runs every time the page disappears, including when another page is pushed over
            // it, not only when the page is closed.
            MessagingCenter.Send<CalificacionViewModel,bool>(_vm, "Calificado", false);
            base.OnDisappearing();
        }
    }
}
