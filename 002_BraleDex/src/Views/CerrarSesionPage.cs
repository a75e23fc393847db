using Xamarin.Forms;

namespace BraleDex.Views
{
    /// <summary>
    /// Marker type of the side menu's sign-out entry; MainMenuPage signs out instead of showing it.
    /// </summary>
    public class CerrarSesionPage : Page
    {
    }
}
