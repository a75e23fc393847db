/*
 * Shows a password recovery page without a navigation bar, bound to its own view model, and closes
 * itself as a modal page when the view model reports "OK" or when cancel is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoverPassword : ContentPage
    {
        private ViewModel.RecoverPasswordViewModel _vm;
        public RecoverPassword()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ViewModel.RecoverPasswordViewModel();
            this.BindingContext = _vm;
            _vm.PropertyChanged += _vm_PropertyChanged;
        }

        void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the "OK" property name closes the page; other change notifications are ignored.
            if (e.PropertyName == "OK")
            {
                Navigation.PopModalAsync();
            }
        }


        private async void CancelarButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }

}
