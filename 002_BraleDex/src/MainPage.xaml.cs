/*
 * Code-behind for a content page that only loads its XAML.
 */
using Xamarin.Forms;

namespace BraleDex
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
