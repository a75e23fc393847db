using System.ComponentModel;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        ChangePasswordViewModel _vm;

        /// <summary>
        /// Modal page of the side menu where the user types and confirms a new password.
        /// </summary>
        public ChangePasswordPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ChangePasswordViewModel();
            BindingContext = _vm;
            _vm.PropertyChanged += VmOnPropertyChanged;
        }

        void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model raises Close once the new password has been saved.
            if (e.PropertyName == nameof(_vm.Close))
            {
                Navigation.PopModalAsync();
            }
        }
    }
}
