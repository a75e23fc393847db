/*
 * Shows a Xamarin.Forms page without a navigation bar, bound to a NotificacionViewModel.
 */
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionPage : ContentPage
    {
        NotificacionViewModel _vm;
        public NotificacionPage(NotificacionViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = viewModel;
            BindingContext = _vm;
        }

        /// <summary>
        /// Chains to the main constructor with a view model built from 0, so both constructors run
        /// the same setup.
        /// </summary>
        public NotificacionPage()
        : this(new NotificacionViewModel(0))
        {

        }
    }
}
