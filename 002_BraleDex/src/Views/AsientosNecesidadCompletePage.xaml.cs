using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AsientosNecesidadCompletePage : ContentPage
    {
        /// <summary>
        /// Lists the traveller's saved special needs with a switch each; the header's back arrow
        /// closes the modal.
        /// </summary>
        public AsientosNecesidadCompletePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
