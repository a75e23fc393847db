using BraleDex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoViajePage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in this page's XAML.
        /// </summary>
        public HistoricoViajePage()
        {
            InitializeComponent();
        }
    }
}
