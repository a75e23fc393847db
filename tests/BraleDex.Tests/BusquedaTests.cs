/*
 * Drives the home-map trip search end to end through a scripted Phone, reading the text that each
 * "show" dump renders. Lugar sets a point through the address search, and Mapa sets it by panning
 * the map. EnRutas chains both, taps Buscar and hands back the routes screen. The tests then go
 * into a route's card, its stations or its schedules. The last test calls the app's API directly
 * with the rider's token to book every seat of a departure, and its finally block always deletes
 * that booking. Assertions match substrings of the dump, so they depend on exact label text.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using BraleDex.Entities;
using StandInDevice;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 5: the trip search from the home map: origin and destination, the checks of
    /// "Buscar", the routes found, a route's stations and its schedules.
    /// </summary>
    public class BusquedaTests
    {
        /// <summary>
        /// Sets the origin or destination field from the address search.
        /// </summary>
        static void Lugar(Phone phone, string campo, string texto)
        {
            phone.Toca(campo);
            phone.Escribe("search_bar", texto);
            // Tapping the bare "row:" text selects whichever result row comes first, so the search
            // text must make the wanted place the top result.
            phone.Toca("row:");
        }

        /// <summary>
        /// Selects the field, leaves the address search and pans the map to the point.
        /// </summary>
        static string Mapa(Phone phone, string campo, string punto)
        {
            phone.Toca(campo);
            // Tapping the field opens the address search, and "back" closes it with the field
            // still selected. Panning the map then fills that field from the map's centre, which
            // is why the tests see the destination label change.
            phone.Execute("back");
            phone.Escribe("Map map", punto);
            // Returns the dump taken after the pan, so callers can check the field's new text.
            return phone.Execute("show");
        }

        /// <summary>
        /// Logged in, on the routes from Bellas Artes to near the Ángel: one of each route.
        /// </summary>
        static Phone EnRutas(out string rutas)
        {
            var phone = Pantalla.SesionIniciada(out _);
            Lugar(phone, "stackOrigen", "bellas artes");
            Mapa(phone, "stackDestino", "19.425,-99.165");
            // Origin comes from the search and destination from a map point, so both ways of
            // setting a field are used before the search.
            phone.Toca("Buscar");
            // The dump shows the first carousel card; callers find the carousel's control number
            // in it to pick later cards.
            rutas = phone.Execute("show");
            return phone;
        }

        /// <summary>
        /// Taps a control that raises an alert and keeps the text that tap produced. It then
        /// answers "Ok" so the next step starts with no dialog open.
        /// </summary>
        static string Alerta(Phone phone, string control)
        {
            var salida = phone.Toca(control);
            phone.Execute("answer Ok");
            return salida;
        }

        [Fact]
        public void OrigenDeLaBusquedaYDestinoDelMapa()
        {
            using var phone = Pantalla.SesionIniciada(out _);
            phone.Toca("stackOrigen");
            phone.Escribe("search_bar", "cat");
            // After only three letters no result rows are listed; the full word lists them.
            Assert.DoesNotContain("row:", phone.Execute("show"));
            phone.Escribe("search_bar", "catedral");
            phone.Toca("row: Catedral");

            var home = phone.Execute("show");
            Assert.Contains("stackOrigen: Catedral Metropolitana, Plaza de la Constitución s/n", home);
            // The map centres on the chosen origin at zoom 16 with no pins, and shows one polygon
            // with one hole.
            Assert.Contains("centre 19.4344,-99.1332 zoom 16; pins: none; polygons: 1 (holes: 1)", home);
            Assert.DoesNotContain("Por favor espera", home);

            home = Mapa(phone, "stackDestino", "19.3029,-99.1505");
            Assert.Contains("stackDestino: Estadio Azteca", home);
            Assert.Contains("Label: Por favor espera a que el conductor llegue", home);
        }

        [Fact]
        public void BuscarRevisaCadaPuntoEnOrden()
        {
            using var phone = Pantalla.SesionIniciada(out _);
            // Buscar reports failures in a fixed order: origin missing, destination missing,
            // origin outside the zone, destination outside the zone. Each step fixes only the
            // failure just reported, so the next one surfaces.
            Assert.Contains("Ubicación de origen no seleccionada", Alerta(phone, "Buscar"));
            Mapa(phone, "stackOrigen", "19.4361,-99.0719");
            Assert.Contains("Ubicación de destino no seleccionada", Alerta(phone, "Buscar"));
            Mapa(phone, "stackDestino", "19.4344,-99.1332");
            Assert.Contains("origen no se encuentra dentro de la zona", Alerta(phone, "Buscar"));
            Mapa(phone, "stackOrigen", "19.4352,-99.1412");
            // The origin now passes the zone check, and the destination moves to a point that
            // fails it.
            Mapa(phone, "stackDestino", "19.3029,-99.1505");
            Assert.Contains("destino no se encuentra dentro de la zona", Alerta(phone, "Buscar"));
            // With both points inside the zone the search opens the routes page instead of an
            // alert.
            Mapa(phone, "stackDestino", "19.4344,-99.1332");
            phone.Toca("Buscar");
            Assert.StartsWith("RutasMapaPage", phone.Execute("show"));
        }

        [Fact]
        public void RutasConSusParadasTrazoYPrecio()
        {
            using var phone = EnRutas(out var rutas);
            // Two routes are found. The first card pins both ends, draws one line of 8 points, and
            // shows an address, a duration and a price.
            Assert.Contains("Carousel: card 1 of 2", rutas);
            Assert.Contains("pins: Bellas Artes, Ángel de la Independencia; polygons: 0 (holes: 0); lines: 1 (points: 8)", rutas);
            Assert.Contains("Label: Paseo de la Reforma s/n, Juárez", rutas);
            Assert.Contains("Label:  12min", rutas);
            Assert.Contains("Label: 45.00mxn", rutas);

            // Pantalla.Numero takes the carousel's control number from the dump, and "pick n 1"
            // moves to the second card, whose end and price differ.
            phone.Execute("pick " + Pantalla.Numero(rutas, "Carousel") + " 1");
            rutas = phone.Execute("show");
            Assert.Contains("pins: Bellas Artes, Glorieta de Insurgentes;", rutas);
            Assert.Contains("Label: 60.00mxn", rutas);

            // Against the routes' direction nothing serves the trip.
            phone.Execute("back");
            Lugar(phone, "stackOrigen", "parque mexico");
            Lugar(phone, "stackDestino", "catedral");
            Assert.Contains("No existen rutas que coincidan con su búsqueda", Alerta(phone, "Buscar"));
            // After the refusal the app stays on the home page.
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));
        }

        [Fact]
        public void EstacionesSeMarcanPorOrdenYAbrenHorarios()
        {
            using var phone = EnRutas(out var rutas);
            phone.Execute("pick " + Pantalla.Numero(rutas, "Carousel") + " 1");
            phone.Toca("Ver estaciones");
            // Seleccionar needs a departure station first, then an arrival; each missing one gives
            // its own alert.
            Assert.Contains("Debe selecionar una estación de salida", Alerta(phone, "Seleccionar"));
            phone.Toca("row: Parque México");
            // Two taps before any arrival leave the later one, Bellas Artes, as the departure, and
            // the alert still asks for an arrival.
            phone.Toca("row: Bellas Artes");
            Assert.Contains("Debe selecionar una estación de llegada", Alerta(phone, "Seleccionar"));
            phone.Toca("row: Glorieta");
            var lista = phone.Execute("show");
            // The marks are icons: the departure row gets the initial image, the arrival the final
            // one, and other rows the plain one.
            Assert.Contains("Bellas Artes / Av. Juárez s/n, Centro, Cuauhtémoc, CDMX / Ver [estacion_seleccionada_inicial.png]", lista);
            Assert.Contains("Roma Norte, Cuauhtémoc, CDMX / Ver [estacion_seleccionada_final.png]", lista);
            Assert.Contains("Hipódromo Condesa, Cuauhtémoc, CDMX / Ver [estacion.png]", lista);

            // Opens the departure station's detail page, whose map centres on the station at zoom
            // 18.1.
            phone.Toca("GradientButton: Ver");
            var detalle = phone.Execute("show");
            Assert.Contains("EstacionNom: Bellas Artes", detalle);
            Assert.Contains("Map map: centre 19.4352,-99.1412 zoom 18.1; pins: Av. Juárez s/n", detalle);
            // On a phone set to a decimal comma, the query still takes points.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("es-ES");
            try
            {
                Assert.Contains("[open] http://maps.google.com/maps?q=19.4352,-99.1412", phone.Execute("tap " + Pantalla.Numero(detalle, "Map map") + " 19.4352,-99.1412"));
                Assert.Contains("[open] http://maps.google.com/maps?q=19.4352,-99.1412", phone.Toca("EstacionDes"));
            }
            finally
            {
                // Setting it back to null drops the es-ES default, so threads started later by
                // other tests do not run under that culture.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            }
            phone.Toca("Cerrar");
            // With both stations marked, Seleccionar opens the schedules for that leg, headed by
            // the arrival station.
            phone.Toca("Seleccionar");
            var horarios = phone.Execute("show");
            Assert.StartsWith("HorariosPage", horarios);
            Assert.Contains("Label: Glorieta de Insurgentes", horarios);
        }

        [Fact]
        public void HorariosDeLaRutaHastaAsientos()
        {
            using var phone = EnRutas(out _);
            // Reserving from the route card opens the schedules for the whole route, headed by the
            // route's end.
            phone.Toca("RESERVAR ESTA RUTA");
            var horarios = phone.Execute("show");
            Assert.Contains("Label: Ángel de la Independencia", horarios);
            // Three day buttons are shown with the first one, "Hoy", as the root. CONTINUAR
            // without a time chosen is refused.
            Assert.Equal(3, horarios.Split('\n').Count(l => l.Contains("CalendarSwitchButton")));
            Assert.Contains("CalendarSwitchButton Root: Hoy", horarios);
            Assert.Contains("Debe seleccionar un horario", Alerta(phone, "CONTINUAR"));

            phone.Toca("Mañana");
            phone.Toca("row: 06:08");
            horarios = phone.Execute("show");
            // The chosen day shows tomorrow's date in the current culture's "dd MMM" form,
            // together with the selected icon.
            Assert.Contains("Mañana / " + System.DateTime.Today.AddDays(1).ToString("dd MMM") + " [calendar_selected.png]", horarios);
            Assert.Contains("row: 06:08 / AM / Llega 06:20 AM / Asientos disponibles 14 [boton_hora]", horarios);
            // That day lists 9 departures, the first of them at 06:08 with 14 seats.
            Assert.Equal(9, horarios.Split('\n').Count(l => l.Contains("row:")));
            phone.Toca("CONTINUAR");
            Assert.StartsWith("AsientosPage", phone.Execute("show"));
        }

        /// <summary>
        /// The rider's own booking takes every seat of a departure; the list shows none left and
        /// "Continuar" refuses it.
        /// </summary>
        [Fact]
        public void SalidaSinAsientosNoContinua()
        {
            using var phone = EnRutas(out var rutas);
            // The server's payment processor is set to approve, so the payment method added next
            // through the consent code is accepted.
            Server.Procesador.Aprueba = true;
            var metodo = Api(HttpMethod.Post, "MetodosPagoApi?code=consentimiento");
            var salida = Api(HttpMethod.Get, "HorariosApi?idRuta=2&idEstacionInicio=2&idEstacionDestino=5")["InfoHorarios"][2]["Horarios"].AsArray().Last();
            var tarifa = Api(HttpMethod.Get, $"AsientosApi?idRutaDia={salida["IdRutaDia"]}&idRutaPuntoDiaInicio=2&idRutaPuntoDiaDestino=5");
            // Booking exactly the seats reported as free leaves none. The amount is seats times
            // the fare, e.g. 3 seats at 45.00 give 135.00.
            var asientos = (int)salida["AsientosDisponibles"];
            var viaje = Api(HttpMethod.Post, "ViajeApi", new JsonObject
            {
                ["IdRutaDia"] = (long)salida["IdRutaDia"], ["IdRutaDiaPuntoInicio"] = 2, ["IdRutaDiaPuntoFin"] = 5, ["Asientos"] = asientos,
                ["IdFormaPago"] = (long)metodo, ["IdTarifa"] = (long)tarifa["IdTarifa"], ["Monto"] = asientos * (decimal)tarifa["MontoTarifa"]
            }.ToJsonString());
            try
            {
                phone.Execute("pick " + Pantalla.Numero(rutas, "Carousel") + " 1");
                phone.Toca("RESERVAR ESTA RUTA");
                phone.Toca(System.DateTime.Today.AddDays(2).ToString("dd MMM"));
                phone.Toca("row: 09:00 / PM");
                Assert.Contains("Asientos disponibles 0 [boton_hora]", phone.Execute("show"));
                Assert.Contains("ya no cuenta con asientos disponibles", Alerta(phone, "CONTINUAR"));
                Assert.StartsWith("HorariosPage", phone.Execute("show"));
            }
            finally
            {
                // Runs even when an assertion fails; viaje is the booking's Result, so deleting it
                // frees the seats for later runs.
                Api(HttpMethod.Delete, "RutaClienteApi?idRutaCliente=" + viaje);
            }
        }

        /// <summary>
        /// A call to the app's API as the logged-in rider; gives the answer's Result.
        /// </summary>
        internal static JsonNode Api(HttpMethod metodo, string ruta, string cuerpo = null)
        {
            using var http = new HttpClient();
            // The URL is the server's base, then "api/", then the path. The bearer is the token
            // the app stored at login, so each call acts as that rider.
            var pedido = new HttpRequestMessage(metodo, Servidor.Actual.Base + "api/" + ruta);
            pedido.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            if (cuerpo != null)
                pedido.Content = new StringContent(cuerpo, Encoding.UTF8, "application/json");
            // Blocks on both the send and the body read. The envelope must carry Error false,
            // otherwise the test fails with ErrorDescription as its message; only Result is
            // returned.
            var respuesta = JsonNode.Parse(http.Send(pedido).Content.ReadAsStringAsync().Result);
            Assert.False((bool)respuesta["Error"], (string)respuesta["ErrorDescription"]);
            return respuesta["Result"];
        }
    }
}
