/*
 * Drives the app through the Phone console as a person would, checking booking, payment refusals,
 * the trip lists, cancelling and ratings by the text that "show", "tap" and alert answers give
 * back. Each test logs in a fresh account, then the helpers chain: Asientos walks from the home
 * map to a departure's seat page, Finalizar confirms a booking, and Reservar combines them to book
 * two seats. Server.Procesador.Aprueba is static and shared, so every test sets it before its
 * first booking. Stub moves the account's server state forward, and Relanzar starts a new Phone to
 * see what the app asks for at startup.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using StandInDevice;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 7: seats and booking with a payment method, my trips, a trip's detail and cancelling
    /// it, and rating finished trips.
    /// </summary>
    public class ReservaTests
    {
        [Fact]
        public void ReservaConAsientosNecesidadesYMetodoElegido()
        {
            // False makes the charge fail, as the declined-booking check below expects.
            Server.Procesador.Aprueba = false;
            var phone = Pantalla.SesionIniciada(out _);
            var asientos = Asientos(phone, "10:00 / AM");
            Assert.Contains("Auditorio Nacional", asientos);
            // The free-seat count before any booking; it is reused to check the stepper's limit
            // and, at the end, that exactly two seats were taken.
            var libres = int.Parse(Regex.Match(asientos, @"Asientos disponibles (\d+)").Groups[1].Value);

            // No payment method yet, then no seats: each booking is refused with its message.
            Assert.Contains("Seleccione un método de pago válido.", Finalizar(phone));
            // Each refusal leaves an alert open; answering Ok dismisses it so the next tap reaches
            // the page.
            phone.Execute("answer Ok");
            phone.Toca("GridTarjeta");
            // Queues the card the next scan reads; its leading 4 makes it a Visa, shown later in
            // the trip detail as "Visa **** 1111".
            phone.Execute("scan 4111111111111111 12/2030 123");
            phone.Toca("Agregar método de pago");
            phone.Execute("answer Tarjeta de Credito");
            phone.Toca("**** 1111");
            var stepper = Pantalla.Numero(phone.Execute("show"), "Stepper");
            // Zero seats must be refused with the message checked next.
            phone.Execute($"pick {stepper} 0");
            Assert.Contains("Debe reservar al menos un asiento.", Finalizar(phone));
            phone.Execute("answer Ok");

            // More seats than are free stop at what is free.
            phone.Execute($"pick {stepper} {libres + 5}");
            // The stepper's maximum is the free count: with 30 free, picking 35 shows "Stepper: 30
            // (0 to 30)".
            Assert.Contains($"Stepper: {libres} (0 to {libres})", phone.Execute("show"));
            phone.Execute($"pick {stepper} 2");
            // Turning on the first switch in the special-needs page shows "Silla de ruedas" in the
            // summary after going back.
            phone.Toca("tapNecesidades");
            phone.Toca("Switch");
            phone.Execute("back");
            phone.Escribe("Editor", "Llevo una maleta");
            var pagina = phone.Execute("show");
            Assert.Contains("**** **** **** 1111", pagina);
            Assert.Contains("tapNecesidades: Tienes necesidades especiales / Silla de ruedas", pagina);
            // The amount expected for the two seats picked above.
            Assert.Contains("90.00", pagina);

            // The payment stand-in declines the charge: nothing is booked, no seat is taken.
            Assert.Contains("[alert] Error: El cargo fue rechazado.", Finalizar(phone));
            phone.Execute("answer Ok");
            // The same page is booked again with nothing re-entered; only the processor's answer
            // changes.
            Server.Procesador.Aprueba = true;
            Assert.Contains("Viaje apartado exitosamente", Finalizar(phone));
            phone.Execute("answer Ok");
            Assert.StartsWith("ViajesPage", phone.Execute("show"));
            phone.Toca("Zócalo");
            pagina = phone.Execute("show");
            Assert.Contains("Visa **** 1111", pagina);
            Assert.Contains("Llevo una maleta", pagina);
            phone.Execute("back");
            // Two fewer seats show that the booking took two and the declined attempt took none.
            Assert.Contains($"Asientos disponibles {libres - 2}", Asientos(phone, "10:00 / AM"));
            phone.Dispose();
        }

        [Fact]
        public void MisViajesProximosYPasados()
        {
            Server.Procesador.Aprueba = true;
            var phone = ConTarjeta(out var correo);
            Menu(phone, "Viajes");
            Assert.Contains("No tienes viajes programados", phone.Execute("show"));
            phone.Toca("Viajes pasados");
            Assert.Contains("No tienes viajes en tu historial", phone.Execute("show"));
            phone.Execute("back");

            Reservar(phone, "10:00 / AM");
            // Only the 10:00 trip has been booked when this runs, so it leaves and the 12:00 trip
            // booked next stays upcoming.
            Stub("viajes/salieron", correo);
            Reservar(phone, "12:00 / PM");
            // The finished trip asks for its rating over the list; closing it skips it.
            Assert.StartsWith("CalificacionPage", phone.Execute("show"));
            phone.Execute("back");
            var viajes = phone.Execute("show");
            Assert.Contains("/ 12:00", viajes);
            Assert.DoesNotContain("/ 10:00", viajes);
            phone.Toca("Viajes pasados");
            viajes = phone.Execute("show");
            Assert.Contains("/ 10:00", viajes);
            Assert.DoesNotContain("/ 12:00", viajes);
            // Now the 12:00 trip leaves too; pulling the past list reloads it and shows that trip.
            Stub("viajes/salieron", correo); // pulled, the past list shows the trip that has left
            phone.Execute("pull " + Pantalla.Numero(viajes, "ListViewEspera"));
            Assert.Contains("/ 12:00", phone.Execute("show"));
            phone.Dispose();
        }

        [Fact]
        public void DetalleYCancelacionLiberaAsientos()
        {
            Server.Procesador.Aprueba = true;
            var phone = ConTarjeta(out _);
            // Value keeps the whole "Asientos disponibles N" text from before booking, so finding
            // the same text after cancelling shows the two seats were freed.
            var libres = Regex.Match(Reservar(phone, "02:00 / PM"), @"Asientos disponibles (\d+)").Value;
            phone.Toca("Zócalo");
            var detalle = phone.Execute("show");
            Assert.StartsWith("HistoricoViajePage", detalle);
            Assert.Contains("Reservado", detalle);
            // Tapping the origin on the detail page opens a maps link to its coordinates.
            Assert.Contains("[open] http://maps.google.com/maps?q=19.4326,-99.1332", phone.Toca("Zócalo"));

            phone.Toca("Cancelar viaje");
            // Declining the confirmation must leave the trip booked.
            phone.Execute("answer No");
            Assert.Contains("Reservado", phone.Execute("show"));
            phone.Toca("Cancelar viaje");
            phone.Execute("answer Si");
            var viajes = phone.Execute("show");
            Assert.StartsWith("ViajesPage", viajes);
            Assert.Contains("No tienes viajes programados", viajes);
            phone.Toca("Viajes pasados");
            phone.Toca("Zócalo");
            detalle = phone.Execute("show");
            Assert.Contains("Cancelado", detalle);
            Assert.DoesNotContain("Cancelar viaje", detalle);
            phone.Execute("back");
            Assert.Contains(libres, Asientos(phone, "02:00 / PM"));
            phone.Dispose();
        }

        [Fact]
        public void CalificacionDeViajesTerminados()
        {
            Server.Procesador.Aprueba = true;
            var phone = ConTarjeta(out var correo);
            Reservar(phone, "10:00 / AM");
            Reservar(phone, "12:00 / PM");
            Stub("viajes/salieron", correo);

            // At startup the app asks for the pending ratings: 10:00 first, then 12:00 after
            // saving.
            phone = Relanzar(phone);
            var pagina = phone.Execute("show");
            Assert.StartsWith("CalificacionPage", pagina);
            Assert.Contains("10:00 AM", pagina);
            phone.Toca("StarFour");
            phone.Escribe("Editor", "Muy puntual");
            phone.Toca("Guardar");
            // The next pending rating follows; closing it skips it until the next start.
            pagina = phone.Execute("show");
            Assert.StartsWith("CalificacionPage", pagina);
            Assert.Contains("12:00 PM", pagina);
            phone.Execute("back");
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));

            // The rating closed with back is asked for again on the next start.
            phone = Relanzar(phone);
            Assert.Contains("12:00 PM", phone.Execute("show"));
            phone.Dispose();
        }

        /// <summary>
        /// PayPal's consent has expired: the booking asks for it again; the stand-in first answers
        /// that the user did not consent (nothing is booked), then a test-made consent renews it.
        /// </summary>
        [Fact]
        public void PaypalVencidoPideConsentimientoDeNuevo()
        {
            Server.Procesador.Aprueba = true;
            var phone = Pantalla.SesionIniciada(out var correo);
            // Consumed by the request made when PayPal is added, so the method is saved with
            // "codigo-1".
            PayPalManagerImplementation.NextFuturePayments = Consentimiento("codigo-1");
            Menu(phone, "Métodos de pago");
            phone.Toca("Agregar método de pago");
            phone.Execute("answer PayPal");
            phone.Execute("back");
            Stub("paypal/expirar", correo);

            // With the consent expired and nothing queued, the renewed request answers Cancelled,
            // so the booking fails with the credentials error.
            Assert.Contains("GridPaypal", Asientos(phone, "10:00 / AM"));
            Assert.Contains("Ocurrio un error con las credenciales", Finalizar(phone));
            Assert.DoesNotContain("[alert]", phone.Execute("answer Ok"));
            // The next renewal succeeds with "codigo-2"; the Finalizar output is ignored and the
            // outcome is read from the alerts that follow.
            PayPalManagerImplementation.NextFuturePayments = Consentimiento("codigo-2");
            Finalizar(phone);
            Assert.Contains("Tus credenciales fueron actualizadas", phone.Execute("answer Ok"));
            phone.Execute("answer OK");
            Assert.Contains("Viaje apartado exitosamente", Finalizar(phone));
            phone.Execute("answer Ok");
            phone.Dispose();
        }

        /// <summary>
        /// A consent as the app receives it: successful, with the code nested under
        /// ServerResponse.Response.
        /// </summary>
        static FuturePaymentsResult Consentimiento(string code) => new FuturePaymentsResult
        {
            Status = PayPalStatus.Successful,
            ServerResponse = new FuturePaymentsServerResponse { Response = new FuturePaymentsResponse { Code = code } }
        };

        /// <summary>
        /// The menu is opened by tapping the first control whose show line contains "] StackLayout:
        /// ", and only when the menu is not already showing.
        /// </summary>
        static void Menu(Phone phone, string opcion)
        {
            // The side menu stays open after a page it opened is closed.
            if (!phone.Execute("show").StartsWith("MainMenuPage"))
                phone.Toca("] StackLayout: ");
            phone.Toca(opcion);
        }

        /// <summary>
        /// A logged-in account whose one payment method is the scanned Visa; Reservar books with it
        /// without choosing one.
        /// </summary>
        static Phone ConTarjeta(out string correo)
        {
            var phone = Pantalla.SesionIniciada(out correo);
            Menu(phone, "Métodos de pago");
            phone.Execute("scan 4111111111111111 12/2030 123");
            phone.Toca("Agregar método de pago");
            phone.Execute("answer Tarjeta de Credito");
            phone.Execute("back");
            return phone;
        }

        /// <summary>
        /// AsientosPage for tomorrow's departure at that time from Zócalo to Auditorio Nacional,
        /// searched from the home map as a person does.
        /// </summary>
        static string Asientos(Phone phone, string hora)
        {
            // Backs out at most five times; if PrincipalPage is still not reached, the next Toca
            // fails because Numero's First finds no control.
            for (var i = 0; i < 5 && !phone.Execute("show").StartsWith("PrincipalPage"); i++)
                phone.Execute("back");
            // Each field opens a place search: typing the name, then tapping its result row.
            foreach (var (campo, lugar) in new[] { ("stackOrigen", "Zócalo"), ("stackDestino", "Auditorio") })
            {
                phone.Toca(campo);
                phone.Escribe("PlacesBar", lugar);
                phone.Toca("row: " + lugar);
            }
            phone.Toca("Buscar");
            phone.Toca("RESERVAR ESTA RUTA");
            phone.Toca("Mañana");
            // The time is matched as the row text shows it, e.g. "10:00 / AM".
            phone.Toca("row: " + hora);
            phone.Toca("CONTINUAR");
            return phone.Execute("show");
        }

        /// <summary>
        /// Confirms with Si and returns that answer's output, which carries the outcome alert.
        /// </summary>
        static string Finalizar(Phone phone)
        {
            phone.Toca("Finalizar");
            return phone.Execute("answer Si");
        }

        /// <summary>
        /// Books 2 seats with the principal method; ends on "my trips". Gives AsientosPage as it was.
        /// </summary>
        static string Reservar(Phone phone, string hora)
        {
            // Kept as it was before booking, for callers that compare seat counts later.
            var asientos = Asientos(phone, hora);
            phone.Execute($"pick {Pantalla.Numero(asientos, "Stepper")} 2");
            Assert.Contains("Viaje apartado exitosamente", Finalizar(phone));
            phone.Execute("answer Ok");
            return asientos;
        }

        /// <summary>
        /// A server stand-in call for the account, e.g. "viajes/salieron": time passes and its
        /// booked trips have left.
        /// </summary>
        static void Stub(string llamada, string correo)
        {
            // EnsureSuccessStatusCode makes a failed call fail the test here rather than at a
            // later assertion.
            using (var http = new HttpClient())
                http.PostAsync(Servidor.Actual.Base + "stub/" + llamada + "?correo=" + correo, null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The app started again on the same install.
        /// </summary>
        static Phone Relanzar(Phone phone)
        {
            // The old phone is disposed before the new one launches, so only one launch runs at a
            // time, as Xamarin.Forms' statics need.
            phone.Dispose();
            var otro = new Phone();
            otro.Launch();
            return otro;
        }
    }
}
