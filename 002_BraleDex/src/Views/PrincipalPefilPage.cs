using BraleDex.Views.Navigation;

namespace BraleDex.Views
{
    /// <summary>
    /// Profile tab of TabPage: the side menu's content, with its CerrarSesion and GoHome events.
    /// </summary>
    public class PrincipalPefilPage : MainMenuPage
    {
        public PrincipalPefilPage() : base(null)
        {
        }
    }
}
