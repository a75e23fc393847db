/*
 * Exercises the payment methods page. Abre signs in and opens the page from the side menu, and
 * Tarjeta queues a card for the camera with "scan", then chooses the card option in the add sheet.
 * The tests cover card validation, the three-card limit, a single PayPal account added only after
 * consent, and setting or deleting a card behind a yes/no confirmation.
 */
using BraleDex.Entities;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using StandInDevice;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 6: the payment methods page, opened from the side menu of a signed-in phone.
    /// </summary>
    public class MetodosPagoTests
    {
        static Phone Abre()
        {
            var phone = Pantalla.SesionIniciada(out _);
            phone.Toca("] StackLayout: "); // the menu button of the home bar
            phone.Toca("Métodos de pago");
            Assert.StartsWith("MetodosPagoPage", phone.Execute("show"));
            return phone;
        }

        /// <summary>
        /// The card the camera reads goes through the sheet's card option; returns what showed.
        /// </summary>
        static string Tarjeta(Phone phone, string leida)
        {
            // The scanned text is number, expiry and security code. It is queued before the sheet
            // opens, so the card option reads it.
            phone.Execute("scan " + leida);
            Assert.Contains("Tarjeta de Credito / PayPal / Cancelar", phone.Toca("Agregar método de pago"));
            return phone.Execute("answer Tarjeta de Credito");
        }

        [Fact]
        public void AgregaTarjetasHastaTres()
        {
            using var phone = Abre();
            // A number that fails validation is refused, and no row is listed.
            Assert.Contains("Hubo un problema al registrar la tarjeta. El número de tarjeta no es válido.", Tarjeta(phone, "4111111111111112 12/2030 123"));
            phone.Execute("answer Ok");
            Assert.DoesNotContain("row:", phone.Execute("show"));

            Tarjeta(phone, "4111111111111111 12/2030 123");
            Tarjeta(phone, "5555555555554444 01/2029 321");
            // The first card added becomes Principal, and its expiry shows as MM/yy.
            Assert.Contains("**** 1111 / 12/30 / Visa / Principal", phone.Execute("show"));
            Tarjeta(phone, "378282246310005 03/2031 1234");
            // A fourth card: the camera is not even opened.
            phone.Toca("Agregar método de pago");
            Assert.Contains("[alert] Error: Llegaste al maximo de tarjetas", phone.Execute("answer Tarjeta de Credito"));
            phone.Execute("answer Ok");
            var lista = phone.Execute("show");
            Assert.Contains("**** 4444 / 01/29 / MasterCard", lista);
            Assert.Contains("**** 0005 / 03/31 / American Express", lista);
            // Cards added later are not made principal.
            Assert.DoesNotContain("Express / Principal", lista);
        }

        [Fact]
        public void PaypalSoloConConsentimientoYUnaVez()
        {
            using var phone = Abre();
            phone.Toca("Agregar método de pago");
            // With no PayPal result queued, the option adds nothing and raises no alert.
            Assert.DoesNotContain("[alert]", phone.Execute("answer PayPal"));
            Assert.DoesNotContain("row:", phone.Execute("show"));

            // Queues a successful future-payments answer with a consent code for the next PayPal
            // flow.
            PayPalManagerImplementation.NextFuturePayments = new FuturePaymentsResult
            {
                Status = PayPalStatus.Successful,
                ServerResponse = new FuturePaymentsServerResponse { Response = new FuturePaymentsResponse { Code = "consentimiento-1" } }
            };
            phone.Toca("Agregar método de pago");
            phone.Execute("answer PayPal");
            Assert.Contains("PayPal / Principal", phone.Execute("show"));
            // The stored Paypal setting now records the account, and a second one is refused.
            Assert.True(Settings.Paypal);

            phone.Toca("Agregar método de pago");
            Assert.Contains("[alert] Info: Solo puedes tener una cuenta", phone.Execute("answer PayPal"));
        }

        [Fact]
        public void PrincipalYEliminarConConfirmacion()
        {
            using var phone = Abre();
            Tarjeta(phone, "4111111111111111 12/2030 123");
            Tarjeta(phone, "5555555555554444 01/2029 321");
            var lista = phone.Execute("show");

            // The second card's "Principal", then the first card's "Eliminar".
            var principal = "tap " + (int.Parse(Pantalla.Numero(lista, "4444")) + 2);
            phone.Execute(principal);
            phone.Execute("answer No");
            // "No" leaves the dump exactly as before.
            Assert.Equal(lista, phone.Execute("show"));
            phone.Execute(principal);
            phone.Execute("answer Si");
            Assert.Contains("MasterCard / Principal", phone.Execute("show"));

            var eliminar = "tap " + (int.Parse(Pantalla.Numero(lista, "1111")) + 1);
            phone.Execute(eliminar);
            phone.Execute("answer No");
            Assert.Contains("1111", phone.Execute("show"));
            phone.Execute(eliminar);
            phone.Execute("answer Si");
            lista = phone.Execute("show");
            // A confirmed delete removes only that card.
            Assert.DoesNotContain("1111", lista);
            Assert.Contains("4444", lista);
        }
    }
}
