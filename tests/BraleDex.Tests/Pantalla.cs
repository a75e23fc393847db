using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using StandInDevice;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// What a person does on the phone: find a control on the screen by its text or name, then
    /// tap it or type into it.
    /// </summary>
    public static class Pantalla
    {
        /// <summary>
        /// The number `show` gives the first control whose line contains the text.
        /// </summary>
        public static string Numero(string pantalla, string texto)
        {
            var linea = pantalla.Split('\n').First(l => l.StartsWith("[") && l.Contains(texto));
            return linea.Substring(1, linea.IndexOf(']') - 1);
        }

        public static string Toca(this Phone phone, string texto)
        {
            var salida = phone.Execute("tap " + Numero(phone.Execute("show"), texto));
            Assert.DoesNotContain("CRASH", salida);
            return salida;
        }

        public static string Escribe(this Phone phone, string control, string texto)
        {
            return phone.Execute($"type {Numero(phone.Execute("show"), control)} {texto}");
        }

        /// <summary>
        /// A new account made on the server, and a fresh install logged in with it from LoginPage,
        /// as the account's owner would after reading the mail; its address is in the given domain.
        /// </summary>
        public static Phone SesionIniciada(out string correo, string dominio = "correo.example")
        {
            correo = "viajero" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@" + dominio;
            var registro = $"{{\"Nombres\":\"Ana\",\"ApellidoPaterno\":\"López\",\"ApellidoMaterno\":\"Ruiz\",\"Correo\":\"{correo}\",\"FechaNacimiento\":\"1990-05-01T00:00:00\",\"Direccion\":\"Reforma 10\",\"TelefonoMovil\":\"5512345678\",\"IdCliente\":1,\"Culture\":\"es\"}}";
            using (var http = new HttpClient())
                http.PostAsync(Servidor.Actual.Base + "api/SingnUpApi", new StringContent(registro, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

            var phone = Servidor.Instalar(out _);
            phone.Toca("Ingresa");
            phone.Escribe("E-mail", correo);
            phone.Escribe("Contraseña", Servidor.Actual.Password(correo));
            phone.Toca("INICIA TU SESIÓN");
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));
            return phone;
        }
    }
}
