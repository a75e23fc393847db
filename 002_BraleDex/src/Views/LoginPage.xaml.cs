/*
 * Login screen that binds to a LoginViewModel, raises LoginConfirmado when the view model reports
 * a change to Close, points the shared Settings endpoints at the Vellaro URIs, and offers sign-up
 * and password recovery.
 */
using System;
using System.Linq;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Settings = BraleDex.Entities.Settings;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginViewModel _vm;
        public LoginPage()
        {
            InitializeComponent();
            _vm = new LoginViewModel();
            // The handler is attached before binding so that any Close notification reaches
            // LoginConfirmado.
            _vm.PropertyChanged += VmOnPropertyChanged;
            BindingContext = _vm;
            // These are shared settings, so creating this page redirects later API and token
            // calls.
            Settings.ApiUri = Settings.VellaroApiUri;
            Settings.TokenUri = Settings.VellaroTokenUri;
            if(Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = new Thickness(0, 30, 0, 0);
            }
        }

        private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any notification for Close raises the event, whatever its new value.
            if (e.PropertyName == nameof(_vm.Close))
                OnLoginConfirmado();
        }

        public event EventHandler LoginConfirmado;

        protected virtual void OnLoginConfirmado()
        {
            // Copying to a local keeps the null check and the invoke on the same delegate.
            EventHandler handler = LoginConfirmado;
            handler?.Invoke(this, System.EventArgs.Empty);
        }

        private void ButtonRegistrate_OnClicked(object sender, System.EventArgs e)
        {
            // Receivers must subscribe to "SignUp" with HomePage as the sender type.
            MessagingCenter.Send(new HomePage(), "SignUp");             
        }

        private void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            // Both stacks are checked so repeated taps do not open a second RecoverPassword page.
            if (!Navigation.NavigationStack.Any(x => x.GetType() == typeof(RecoverPassword)) &&
                !Navigation.ModalStack.Any(x => x.GetType() == typeof(RecoverPassword)))
            {
                Navigation.PushModalAsync(BraleDex.Helpers.NavigationPageHelper.Create(new RecoverPassword()));
            }
        }

    }
}
