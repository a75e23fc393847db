/*
 * Opens corporate screens from the side menu of a signed-in phone and checks what they show.
 * Because those pages load their data in the background, Espera re-reads the dump every 100 ms
 * until a text appears. Abre signs in with a chosen mail domain, and the services test shows one
 * domain with no services and another with its company's list. Es picks expected strings for the
 * Spanish or English culture the multilingual plugin reports. The QR test stores a station id
 * before launching, and the access-code test watches the view model's countdown after leaving the
 * page.
 */
using System.Threading;
using BraleDex.ViewModel;
using BraleDex.Views;
using Plugin.Multilingual;
using Plugin.Settings;
using StandInDevice;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 9: corporate services and their vehicles, the QR visitor reader, the access code and
    /// the privacy notice, each opened from the side menu of a signed-in phone.
    /// </summary>
    public class CorporativoTests
    {
        static Phone Abre(string dominio, string entrada)
        {
            // The second argument sets the mail domain of the new account, which decides which
            // company's services it sees.
            var phone = Pantalla.SesionIniciada(out _, dominio);
            phone.Toca("] StackLayout: "); // the menu button of the home bar
            phone.Toca(entrada);
            return phone;
        }

        /// <summary>
        /// The screen once it shows the text: pages load their data in the background.
        /// </summary>
        static string Espera(Phone phone, string texto)
        {
            var pantalla = phone.Execute("show");
            // 50 tries of 100 ms give about five seconds; after that the assert fails and shows
            // the last dump.
            for (var i = 0; i < 50 && !pantalla.Contains(texto); i++)
            {
                Thread.Sleep(100);
                pantalla = phone.Execute("show");
            }
            Assert.Contains(texto, pantalla);
            return pantalla;
        }

        /// <summary>
        /// True when the current culture is Spanish, since alerts and venue names are localized and
        /// the QR test picks its expected text by this.
        /// </summary>
        static bool Es => CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "es";

        [Fact]
        public void ServiciosDeSuEmpresaONinguno()
        {
            using (var phone = Abre("correo.example", "Servicios corporativos"))
            {
                // An empty list has no row to wait for, so this waits up to five seconds on the
                // view model's IsLoading instead.
                var vm = (VellaroViewModelBase)Platform.Current.VisiblePage.BindingContext;
                Assert.True(SpinWait.SpinUntil(() => !vm.IsLoading, 5000));
                var vacia = phone.Execute("show");
                Assert.Contains("LabelListServicios: Aún no tienes servicios", vacia);
                Assert.DoesNotContain("row:", vacia);
            }
            using (var phone = Abre("empresa.example", "Servicios corporativos"))
            {
                var lista = Espera(phone, "row: Evento Coyoacán");
                // The row shows the name, start and end as dd/MM/yyyy HH:mm, then the amount in a
                // currency format ending in 3,500.00.
                Assert.Matches(@"row: Traslado corporativo Reforma / \d\d/\d\d/\d{4} \d\d:\d\d / \d\d/\d\d/\d{4} \d\d:\d\d /  MX\S*3,500\.00", lista);
                Assert.DoesNotContain("Aún no tienes servicios", lista);
            }
        }

        [Fact]
        public void VehiculoDelServicioEnCursoYSuNuevoDestino()
        {
            using var phone = Abre("empresa.example", "Servicios corporativos");
            Espera(phone, "Evento Coyoacán");
            phone.Toca("Evento Coyoacán");
            Espera(phone, "row: Veh / BRX-203 / Cond / Pedro Sánchez / Dest / Jardín Hidalgo");
            phone.Toca("BRX-203"); // that service starts in two days: its vehicle does not open
            Assert.StartsWith("DetalleServicioPage", phone.Execute("show"));
            phone.Execute("back");
            phone.Toca("Traslado corporativo Reforma");
            Espera(phone, "BRX-202");
            // A vehicle of a service already under way opens, showing the map centred on the unit
            // and its driver.
            phone.Toca("BRX-201");
            var vehiculo = phone.Execute("show");
            Assert.StartsWith("VehiculoServicioPage", vehiculo);
            Assert.Contains("centre 19.427,-99.1677 zoom 14; pins: Unidad 1;", vehiculo);
            Assert.Contains("Luis Hernández", vehiculo);
            phone.Toca("5512345678");
            // Tapping the phone number opens a tel: URI, which Platform.LastOpenedUri records.
            Assert.Equal("tel:5512345678", Platform.LastOpenedUri.ToString());

            phone.Toca("Cambiar dirección");
            phone.Execute("back"); // leaves the address search without choosing
            // Leaving without a choice keeps the earlier destination.
            Assert.Contains("Destin / Paseo de la Reforma 50, Polanco, CDMX", phone.Execute("show"));
            phone.Toca("Cambiar dirección");
            phone.Toca("flecha"); // its back arrow closes it too
            Assert.StartsWith("VehiculoServicioPage", phone.Execute("show"));
            phone.Toca("Cambiar dirección");
            phone.Escribe("search_bar", "Torre Latino");
            Espera(phone, "row: Torre Latinoamericana");
            phone.Toca("row: Torre Latinoamericana");
            // Choosing a result updates the destination shown on the vehicle page.
            Espera(phone, "Destin / Torre Latinoamericana,  Eje Central Lázaro Cárdenas 2");
            phone.Execute("back");
            phone.Execute("back");
            phone.Toca("Traslado corporativo Reforma"); // loaded again from the server
            // The reloaded row carries the new destination, so the change was saved on the server.
            Espera(phone, "BRX-201 / Cond / Luis Hernández / Dest / Torre Latinoamericana");
        }

        [Fact]
        public void LectorQrDeUnaEstacion()
        {
            // Signs in once and disposes that phone, so the fresh Phone below starts with the
            // stored session and the station id.
            Pantalla.SesionIniciada(out _).Dispose();
            CrossSettings.Current.AddOrUpdateValue("IdEstacion", 3L); // the station's reader phone
            using var phone = new Phone();
            phone.Launch();
            phone.Toca("] StackLayout: ");
            phone.Toca("Lector QR");
            Espera(phone, "(Seleccione un evento)  options: 0");
            phone.Escribe("TxtCode", "EXPO-0001");
            // A code sent before any venue is chosen is refused with the localized alert.
            Assert.Contains(Es ? "Debe seleccionar una sede." : "You must select a venue", phone.Toca("TxtCode"));
            phone.Execute("answer OK");

            // The first event, the second, the first again: the venues are those of the event picked.
            var sedes = Es ? new[] { "0 Sede Reforma, 1 Sede Centro\n", "0 Sede Coyoacán\n" } : new[] { "0 Reforma venue, 1 Downtown venue\n", "0 Coyoacán venue\n" };
            var eventos = Pantalla.Numero(phone.Execute("show"), "EventosPicker");
            // Picking event 0, then 1, then 0 checks that the venue list is replaced for each
            // event rather than added to.
            foreach (var evento in new[] { 0, 1, 0 })
            {
                phone.Execute($"pick {eventos} {evento}");
                Espera(phone, "(Seleccione la sede)  options: " + sedes[evento]);
            }
            var sede = Pantalla.Numero(phone.Execute("show"), "SedesPicker");
            phone.Execute($"pick {sede} 1"); // the last venue, then Reforma
            phone.Execute($"pick {sede} 0");
            // Once a venue is picked, its sessions load into the session picker.
            Espera(phone, "(Seleccione una Sesión)  options: 0");
            phone.Execute($"pick {Pantalla.Numero(phone.Execute("show"), "SesionesPicker")} 1");
            phone.Escribe("TxtCode", "EXPO-0001");
            // Reforma's second session: the server takes it only with Reforma as the venue.
            Assert.Contains("[alert] Lector QR: Acceso autorizado (OK)", phone.Toca("TxtCode"));
            phone.Execute("answer OK");

            // Queues an unknown code for the next camera read; ABRIR CÁMARA reads it.
            phone.Execute("scan FALSO-0001");
            phone.Toca("ABRIR CÁMARA");
            // The error dialog opens asynchronously after the read, so this waits for it; the
            // reader page stays visible under it.
            Assert.True(SpinWait.SpinUntil(() => Platform.OpenDialog != null, 5000));
            Assert.Contains(Es ? "Error: Código no válido." : "Error: Invalid code.", phone.Execute("show"));
            Assert.IsType<QrLectorPage>(Platform.Current.VisiblePage);
            phone.Execute("answer OK");

            // Another venue, then another event: what the pickers no longer show is not sent.
            phone.Execute($"pick {sede} 1"); // Centro has no sessions: the code goes with none
            // A venue with no sessions empties the session picker, and the code is then accepted
            // with no session.
            Espera(phone, "(Seleccione una Sesión)  options: \n");
            phone.Escribe("TxtCode", "EXPO-0001");
            Assert.Contains("[alert] Lector QR: Acceso autorizado (OK)", phone.Toca("TxtCode"));
            phone.Execute("answer OK");
            phone.Execute($"pick {eventos} 1");
            Espera(phone, "(Seleccione la sede)  options: " + sedes[1]);
            phone.Escribe("TxtCode", "FORO-0001");
            // Changing the event clears the chosen venue, so the next code is refused until a
            // venue is picked again.
            Assert.Contains(Es ? "Debe seleccionar una sede." : "You must select a venue", phone.Toca("TxtCode"));
            phone.Execute("answer OK");
        }

        [Fact]
        public void CodigoDeAccesoYAvisoDePrivacidad()
        {
            using var phone = Abre("correo.example", "AVISO DE PRIVACIDAD");
            Assert.StartsWith("AvisoPrivacidadPage", phone.Execute("show"));
            phone.Toca("flecha");
            phone.Toca("Código de acceso");
            var codigo = phone.Execute("show");
            // The page shows a 32-character hex code and a countdown that starts at 01 minutes.
            Assert.Matches(@"\] Label: [0-9a-f]{32}\n\[\d+\] Label: 01\n\[\d+\] Label: :\n\[\d+\] Label: \d\d\n", codigo);
            var vm = (CodigoAccesoViewModel)Platform.Current.VisiblePage.BindingContext;

            phone.Execute("tap " + Pantalla.Numero(codigo, "flecha")); // leaves before the end
            // The countdown keeps running to 00:00 after the page is left. Once it ends, the menu
            // is still shown and no dialog has opened over it.
            Assert.True(SpinWait.SpinUntil(() => vm.Minute == "00" && vm.Second == "00", 3000));
            Assert.StartsWith("MainMenuPage", phone.Execute("show"));
            Assert.Null(Platform.OpenDialog);
        }
    }
}
