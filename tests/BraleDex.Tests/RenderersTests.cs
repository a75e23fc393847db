/*
 * Drives the Android UI through a simulated phone and reads the screen dump, where the custom
 * renderers leave markers such as the FontAwesome font, underlined text and a ringed circular
 * arrow. It also checks that the terms page reached from sign-up sets the terms checkbox only on
 * Aceptar. From the menu it covers the terms page, the version label, the About page, its support
 * mail link and the web page behind the logo.
 */
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 10: the Android renderers as the phone shows them, the terms page from sign-up, and
    /// the menu's terms and About pages.
    /// </summary>
    public class RenderersTests
    {
        [Fact]
        public void LosRenderersPonenFuenteSubrayadoYCirculo()
        {
            using var phone = Servidor.Instalar(out _);
            phone.Toca("Regístrate");
            var registro = phone.Execute("show");
            Assert.StartsWith("SignUpPage \"Sign Up\" {labels in FontAwesome.ttf}\n", registro);
            Assert.Contains("se le ha enviado un correo para que ingrese su contraseña {underlined}\n", registro);

            // Tapping the checkbox opens the terms page, whose back arrow carries the circle
            // renderer.
            phone.Toca("CheckBoxTerminos");
            // The back arrow is 40 by 24 (120 by 72 px): centred circle of radius 36 - 5.
            Assert.Contains("Grid flecha: flecha.png {circle r31 at 60,36 in a white 5px ring}\n", phone.Execute("show"));
        }

        [Fact]
        public void TerminosAceptadosVuelvenAlRegistro()
        {
            using var phone = Servidor.Instalar(out _);
            phone.Toca("Regístrate");
            phone.Toca("CheckBoxTerminos");
            var terminos = phone.Execute("show");
            Assert.StartsWith("TerminosCondicionesPage", terminos);
            // The PDF name is matched loosely, and "(not loaded)" shows the WebView does not fetch
            // it here.
            Assert.Matches(@"WebView WebViewView: \S+/terminos_condiciones_\w+\.pdf \(not loaded\)", terminos);
            phone.Toca("flecha"); // leaves without accepting
            Assert.Contains("CheckBoxTerminos: off", phone.Execute("show"));

            // Reaching the terms through the row and accepting is what turns the checkbox on.
            phone.Toca("StackLayoutTerminos");
            phone.Toca("Aceptar");
            Assert.Contains("CheckBoxTerminos: on", phone.Execute("show"));
        }

        [Fact]
        public void MenuTerminosYAcercaDe()
        {
            using var phone = Pantalla.SesionIniciada(out _);
            phone.Toca("] StackLayout: "); // the menu button of the home bar
            Assert.Contains("LblVersion: v1.0.0", phone.Execute("show"));
            phone.Toca("Terminos y Condiciones");
            // Accepting from the menu goes back to the menu instead of sign-up.
            phone.Toca("Aceptar");
            Assert.StartsWith("MainMenuPage", phone.Execute("show"));

            phone.Toca("Acerca de");
            // Toca returns the tap's output, where opening the mail link is logged.
            Assert.Contains("[open] mailto:soporte@helpdesk.example", phone.Toca("Soporte"));
            phone.Toca("FenrelorLogo");
            Assert.StartsWith("WebViewPage", phone.Execute("show"));
            // The arrow leaves the WebViewPage and returns to About.
            phone.Toca("flecha");
            Assert.StartsWith("AboutPage", phone.Execute("show"));
        }
    }
}
