/*
 * Tests the notification features end to end, through a simulated phone talking to the stub
 * server. The cases cover a server-seeded list shown in pages, a detail page with an image,
 * pull-to-refresh, and the error after a server logout. They also cover push messages that raise
 * the count and badge and open the app, pushes on an unsigned install, and the token registration.
 * Each test disposes its phone, but Settings, the badge count and MessagingCenter are static and
 * asserted directly, so any subscription must be removed before the test ends.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using BraleDex.Entities;
using Firebase.Iid;
using Plugin.Badge;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 8: the notification list and detail, push messages and the token registration.
    /// </summary>
    public class NotificacionesTests
    {
        /// <summary>
        /// Counts the lines of a screen dump that contain "] row:", which is one per list row
        /// shown; a dump with ten such lines gives 10.
        /// </summary>
        static int Filas(string pantalla) => pantalla.Split('\n').Count(l => l.Contains("] row:"));

        [Fact]
        public void ListaPaginadaDetalleConImagenYRefresco()
        {
            using var phone = Pantalla.SesionIniciada(out var correo);
            // Seeds eleven notifications for the signed-in email, and only the eleventh carries an
            // image URL, so the detail check can single it out.
            using (var http = new HttpClient())
                for (var i = 1; i <= 11; i++)
                    http.PostAsync(Servidor.Actual.Base + $"stub/notificacion?correo={correo}&titulo=Aviso{i}&descripcion=Texto{i}&imagen=" + (i == 11 ? "http://imagenes.example/a.png" : ""), null).Result.EnsureSuccessStatusCode();
            // Presets the count and badge to 2, so the zero assertions below prove that opening
            // the list clears both.
            Settings.Notificaciones = 2;
            CrossBadge.Current.SetBadge(2);

            phone.Toca("] StackLayout: ");
            phone.Toca("Notificaciones");
            var lista = phone.Execute("show");
            // Eleven notifications exist, but the first page shows ten rows.
            Assert.Equal(10, Filas(lista));
            Assert.Equal(0, Settings.Notificaciones);
            Assert.Equal(0, BadgeImplementation.Count);

            phone.Toca("Aviso11");
            var detalle = phone.Execute("show");
            Assert.StartsWith("NotificacionPage", detalle);
            Assert.Contains("Label: Texto11", detalle);
            // Exactly one Image with a URI source must be on the visible detail page, or Single
            // throws.
            var imagen = Platform.Descendants(Platform.Current.VisiblePage).OfType<Image>().Select(i => i.Source).OfType<UriImageSource>().Single();
            Assert.Equal("http://imagenes.example/a.png", imagen.Uri.ToString());

            phone.Execute("back");
            // Going back from the detail shows 13 rows, while a refresh brings the list back to
            // the ten of the first page.
            Assert.Equal(13, Filas(phone.Execute("show")));
            // BeginRefresh is run through Platform.Run, and WaitIdle lets the reload finish before
            // the screen is read.
            Platform.Run(() => Platform.Descendants(Platform.Current.VisiblePage).OfType<ListView>().Single().BeginRefresh());
            Platform.WaitIdle();
            Assert.Equal(10, Filas(phone.Execute("show")));

            // The session ended on the server: a refresh gets an error answer with no list.
            BusquedaTests.Api(HttpMethod.Post, "LogOutApi");
            Platform.Run(() => Platform.Descendants(Platform.Current.VisiblePage).OfType<ListView>().Single().BeginRefresh());
            Platform.WaitIdle();
            Assert.Contains("[alert] Error: Ocurrió un error.", phone.Execute("show"));
        }

        [Fact]
        public void PushMuestraCuentaYAbreLaApp()
        {
            using var phone = Pantalla.SesionIniciada(out _);
            Notificaciones recibida = null;
            // Captures the notification the App publishes under "HubNotification"; the finally
            // block unsubscribes because MessagingCenter outlives this test.
            MessagingCenter.Subscribe<App, Notificaciones>(this, "HubNotification", (app, n) => recibida = n);
            try
            {
                var salida = phone.Execute("push title=Hola message=Tu viaje sale pronto notificacion=5 pageToOpen=Viajes parameters={\"Id\":7}");
                // Pulls the shown notification id out of the push output so the notification can
                // be tapped later.
                var id = Regex.Match(salida, @"\[notification (\d+)\] Hola: Tu viaje sale pronto").Groups[1].Value;
                Assert.NotEmpty(id);
                Assert.Equal(("Viajes", "Hola", "Tu viaje sale pronto"), (recibida.PageToOpen, recibida.Titulo, recibida.Descripcion));
                Assert.Equal(1, Settings.Notificaciones);
                Assert.Equal(1, BadgeImplementation.Count);

                // Without a title nothing shows, but the message still counts.
                Assert.DoesNotContain("Sin título", phone.Execute("push message=Sin título"));
                Assert.Equal(2, BadgeImplementation.Count);

                // Tapping that id must not crash, must store the page to open and the raw JSON
                // parameters in Settings, and must land on the home page.
                Assert.DoesNotContain("CRASH", phone.Execute("notification " + id));
                Assert.Equal("Viajes", Settings.NotificationPageToOpen);
                Assert.Equal("{\"Id\":7}", Settings.NotificationParameters);
                Assert.StartsWith("PrincipalPage", phone.Execute("show"));
            }
            finally
            {
                MessagingCenter.Unsubscribe<App, Notificaciones>(this, "HubNotification");
            }
        }

        [Fact]
        public void PushAntesDeConfirmarSeIgnora()
        {
            // Servidor.Instalar gives a phone with no completed sign-in, unlike
            // Pantalla.SesionIniciada.
            using var phone = Servidor.Instalar(out _);
            Assert.DoesNotContain("[notification", phone.Execute("push title=Hola message=Bienvenido"));
            Assert.Equal(0, Settings.Notificaciones);
        }

        [Fact]
        public void TokenSeRegistraUnaVezBajoElDispositivo()
        {
            // Installs twice so that Single fails if the same token got a second hub registration,
            // and its tags must be just the device id.
            Servidor.Instalar(out _).Dispose();
            using var phone = Servidor.Instalar(out _);
            var token = FirebaseInstanceId.Instance.Token;
            Assert.Equal(token, Settings.RegistrationId);
            var registro = NotificationHub.Registrations("<notification-hub-name>").Single(r => r.PNSHandle == token);
            Assert.Equal(new[] { Settings.DeviceId }, registro.Tags);
        }
    }
}
