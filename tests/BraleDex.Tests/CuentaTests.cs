/*
 * Runs account flows on a phone against the test server. Servidor.Instalar gives a fresh install
 * at the start screen, while Pantalla.SesionIniciada gives a phone already logged in with a new
 * account and returns its mail. The passwords the server mails are read back through
 * Servidor.Actual.Password, so tests can log in with them and see that they change. Relanzar
 * starts another Phone on the same install to check what survives a restart. Settings.Token tells
 * a kept session from a cleared one.
 */
using System;
using System.IO;
using System.Net.Http;
using BraleDex.ViewModel;
using StandInDevice;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 4: the account jobs on the phone against the server stand-in: sign up and log in with
    /// the mailed password, the re-check at start, recover and change password, profile, log out.
    /// </summary>
    public class CuentaTests
    {
        [Fact]
        public void RegistroMandaLaContrasenaConLaQueSeEntra()
        {
            // A random 8-hex-digit suffix makes the address new on each run, so sign-up never
            // meets an existing account.
            var correo = "nuevo" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@correo.example";
            using var phone = Servidor.Instalar(out _);
            phone.Toca("Regístrate");
            phone.Escribe("(Nombre)", "Luis");
            phone.Escribe("(Apellido paterno)", "Mora");
            phone.Escribe("(E-mail)", correo);
            phone.Execute($"pick {Pantalla.Numero(phone.Execute("show"), "DatePicker")} 1985-03-02");
            // Without an address the sign-up is refused, and the form keeps what was typed.
            Assert.Contains("[alert] Error: Agregar", phone.Toca("Crear una cuenta"));
            phone.Execute("answer OK");
            phone.Escribe("(Dirección)", "Juárez 5");
            phone.Toca("CheckBoxTerminos");
            phone.Toca("Aceptar");
            phone.Toca("Crear una cuenta");
            phone.Execute("answer OK");
            // After sign-up the login page is shown with the new mail already filled in.
            Assert.Contains("Entry: " + correo, phone.Execute("show"));

            phone.Escribe("(Contraseña)", "noEsLaMia1");
            Assert.Contains("Correo o contraseña incorrecta", phone.Toca("INICIA TU SESIÓN"));
            phone.Execute("answer OK");
            // The password field now shows masked text, so it is found by its leading asterisk.
            phone.Escribe("Entry: *", Servidor.Actual.Password(correo));
            phone.Toca("INICIA TU SESIÓN");
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));
        }

        [Fact]
        public void AlIniciarRevisaLaSesionYSiLaRechazanVuelveALogin()
        {
            Pantalla.SesionIniciada(out var correo).Dispose();
            // The first restart keeps the session.
            Assert.StartsWith("PrincipalPage", Relanzar());

            using (var http = new HttpClient())
                http.PostAsync(Servidor.Actual.Base + "api/RecoverPasswordApi?correo=" + Uri.EscapeDataString(correo), null).Result.EnsureSuccessStatusCode();
            var pantalla = Relanzar();
            Assert.StartsWith("LoginPage", pantalla);
            Assert.Contains("Entry: (E-mail)", pantalla);
            Assert.Empty(Entities.Settings.Token);
        }

        [Fact]
        public void RecuperarContrasenaMandaUnaNueva()
        {
            Pantalla.SesionIniciada(out var correo).Dispose();
            // The old password is kept so the test can prove the mailed one differs.
            var anterior = Servidor.Actual.Password(correo);
            using var phone = Servidor.Instalar(out _);
            phone.Toca("Ingresa");
            phone.Toca("Olvidaste tu contraseña");
            // An empty mail and an unknown mail are each refused with their own alert; only an
            // existing account gets a new password.
            Assert.Contains("El correo no es válido", phone.Toca("Enviar"));
            phone.Execute("answer OK");
            // The emptied field shows its placeholder in parentheses, which is the text the entry
            // is matched by.
            phone.Escribe("Entry: ()", "nadie@correo.example");
            Assert.Contains("No existe una cuenta con ese correo.", phone.Toca("Enviar"));
            phone.Execute("answer OK");
            phone.Escribe("Entry: nadie", correo);
            Assert.Contains("ha sido enviado", phone.Toca("Enviar"));
            phone.Execute("answer OK");

            Assert.NotEqual(anterior, Servidor.Actual.Password(correo));
            phone.Escribe("(E-mail)", correo);
            phone.Escribe("(Contraseña)", Servidor.Actual.Password(correo));
            phone.Toca("INICIA TU SESIÓN");
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));
        }

        [Fact]
        public void CambiarContrasenaValeEnElSiguienteInicio()
        {
            using var phone = Pantalla.SesionIniciada(out var correo);
            var anterior = Servidor.Actual.Password(correo);
            Menu(phone, "Cambiar contraseña");
            phone.Escribe("EntryPassword", "Nueva2026x");
            phone.Escribe("EntryConfirmPassword", "Nueva2026y");
            // A mismatched confirmation is refused; the pattern accepts the message in either
            // language.
            Assert.Matches("Passwords do not match|Las contraseñas no coinciden", phone.Toca("Guardar"));
            phone.Execute("answer OK");
            phone.Escribe("EntryConfirmPassword", "Nueva2026x");
            phone.Toca("Guardar");
            phone.Execute("answer OK");

            phone.Toca("CERRAR SESIÓN");
            phone.Execute("answer Si");
            phone.Escribe("(E-mail)", correo);
            // After logging out, the old password fails and only the new one works.
            phone.Escribe("(Contraseña)", anterior);
            Assert.Contains("Correo o contraseña incorrecta", phone.Toca("INICIA TU SESIÓN"));
            phone.Execute("answer OK");
            phone.Escribe("Entry: *", "Nueva2026x");
            phone.Toca("INICIA TU SESIÓN");
            Assert.StartsWith("PrincipalPage", phone.Execute("show"));
        }

        [Fact]
        public void PerfilGuardaLosCambiosYLaFoto()
        {
            using var phone = Pantalla.SesionIniciada(out var correo);
            Menu(phone, "Datos personales");
            Assert.Contains(correo + " / Ana López Ruiz", phone.Execute("show"));
            phone.Escribe("Entry: 5512345678", "");
            // Saving with an empty phone number is refused.
            Assert.Contains("Agregar telefono", phone.Toca("Guardar Cambios"));
            phone.Execute("answer OK");
            phone.Escribe("Entry: ()", "5598765432");
            phone.Escribe("Entry: Reforma 10", "Insurgentes 200");
            var foto = Path.GetTempFileName();
            File.WriteAllBytes(foto, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 });
            // Queues the file for the next gallery pick, which the avatar's "Galería" choice
            // takes.
            phone.Execute("photo " + foto);
            phone.Toca("avatar");
            phone.Execute("answer Galería");
            Assert.Contains("Guardado correctamente", phone.Toca("Guardar Cambios"));
            phone.Execute("answer OK");

            phone.Execute("back");
            phone.Toca("Datos personales");
            var pantalla = phone.Execute("show");
            Assert.Contains("Entry: 5598765432", pantalla);
            Assert.Contains("Entry: Insurgentes 200", pantalla);
            var vm = (PerfilViewModel)Platform.Current.VisiblePage.BindingContext;
            // The photo URI arrives after the page loads, so this waits up to five seconds before
            // downloading it.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => !string.IsNullOrEmpty(vm.User?.FotoUri), 5000));
            var uri = vm.User.FotoUri;
            using (var http = new HttpClient())
                Assert.Equal(File.ReadAllBytes(foto), http.GetByteArrayAsync(uri).Result);
        }

        [Fact]
        public void CerrarSesionSoloSiSeConfirma()
        {
            using var phone = Pantalla.SesionIniciada(out var correo);
            Menu(phone, "CERRAR SESIÓN");
            // Answering "No" keeps the menu open and the token stored.
            phone.Execute("answer No");
            Assert.StartsWith("MainMenuPage", phone.Execute("show"));
            Assert.NotEmpty(Entities.Settings.Token);

            phone.Toca("CERRAR SESIÓN");
            phone.Execute("answer Si");
            Assert.StartsWith("LoginPage", phone.Execute("show"));
            Assert.Empty(Entities.Settings.Token);
            // The cleared session still holds after a restart.
            Assert.StartsWith("LoginPage", Relanzar());
        }

        /// <summary>
        /// Opens the side menu from the home page (its unnamed top bar) and taps the entry.
        /// </summary>
        static string Menu(Phone phone, string entrada)
        {
            // "StackLayout: " matches the unnamed top bar of the home page.
            phone.Toca("StackLayout: ");
            return phone.Toca(entrada);
        }

        /// <summary>
        /// The app started again on the same install; what it shows once the start is over.
        /// </summary>
        static string Relanzar()
        {
            using var phone = new Phone();
            phone.Launch();
            // Returns the first dump after Launch, which callers compare with LoginPage or
            // PrincipalPage to see whether the stored session survived.
            return phone.Execute("show");
        }
    }
}
