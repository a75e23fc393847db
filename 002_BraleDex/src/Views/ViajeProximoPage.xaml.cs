/*
 * Code-behind that builds its own ViajeProximoViewModel and makes it the binding context, so the
 * page's bindings resolve against that model.
 */
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViajeProximoPage : ContentPage
    {
        private ViajeProximoViewModel _vm;

        public ViajeProximoPage()
        {
            InitializeComponent();
            _vm = new ViajeProximoViewModel();
            BindingContext = _vm;
        }
    }
}
