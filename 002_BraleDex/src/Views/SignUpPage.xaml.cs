/*
 * Sign-up screen that binds a SignUpViewModel and raises RegistroCompletado once the view model
 * reports a change to Close. Terms acceptance goes through a modal TerminosCondicionesPage, which
 * opens either from a tap on the terms layout or from toggling the switch. When that page
 * disappears, its Aceptado value is copied into both the switch and the view model.
 */
using System;
using System.ComponentModel;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        private SignUpViewModel viewModel;
        private TerminosCondicionesPage _terminosCondiciones;
        public event EventHandler RegistroCompletado;

        public SignUpPage()
        {
            InitializeComponent();

            viewModel = new SignUpViewModel();
            // Any change to Close, whatever its new value, raises RegistroCompletado through the
            // handler below.
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            BindingContext = viewModel;

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 30, 0, 0);
            }

            // Points the shared static API and token endpoints at the Vellaro values before the
            // view model makes any request.
            Entities.Settings.ApiUri = Entities.Settings.VellaroApiUri;
            Entities.Settings.TokenUri = Entities.Settings.VellaroTokenUri;

            TapGestureRecognizer check = new TapGestureRecognizer();

            // Opens the terms page on the main thread, the same way the switch handler does.
            check.Tapped += (s, e) =>
            {
                // handle the tap
                Device.BeginInvokeOnMainThread(() =>
                {
                    _terminosCondiciones = new TerminosCondicionesPage();
                    Navigation.PushModalAsync(_terminosCondiciones);

                    _terminosCondiciones.Disappearing += Page_Disappearing;
                });
            };

            StackLayoutTerminos.GestureRecognizers.Add(check);
            CheckBoxTerminos.Toggled += CheckBoxTerminos_Toggled;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SignUpViewModel.Close))
            {
                OnRegistroCompletado();
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Broadcasts "Login" with a newly created HomePage as the sender.
            MessagingCenter.Send<HomePage>(new HomePage(), "Login");
        }

        protected virtual void OnRegistroCompletado()
        {
            RegistroCompletado?.Invoke(this, EventArgs.Empty);
        }

        private void CheckBoxTerminos_Toggled(object sender, ToggledEventArgs e)
        {
            _terminosCondiciones = new TerminosCondicionesPage();
            Navigation.PushModalAsync(_terminosCondiciones);

            // Each opening replaces _terminosCondiciones, so Page_Disappearing reads the most
            // recently created page.
            _terminosCondiciones.Disappearing += Page_Disappearing;
        }

        private void Page_Disappearing(object sender, EventArgs e)
        {
            // Detaching first keeps the IsToggled assignment from firing CheckBoxTerminos_Toggled
            // and pushing another terms page. The handler is reattached afterwards.
            CheckBoxTerminos.Toggled -= CheckBoxTerminos_Toggled;

            CheckBoxTerminos.IsToggled = _terminosCondiciones.Aceptado;
            viewModel.AceptoTerminos = _terminosCondiciones.Aceptado;

            CheckBoxTerminos.Toggled += CheckBoxTerminos_Toggled;
        }
    }
}
