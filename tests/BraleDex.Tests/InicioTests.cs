using System;
using System.IO;
using System.Linq;
using BraleDex.Droid;
using BraleDex.Views;
using StandInDevice;
using Xamarin.Forms.Platform.Android;
using Xunit;

// Xamarin.Forms keeps its state in statics, so the app runs one launch at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraleDex.Tests
{
    /// <summary>
    /// Issue 3: on a fresh install the app starts through MainActivity on HomePage, whose two
    /// buttons lead to the login and the sign-up screens.
    /// </summary>
    public class InicioTests
    {
        [Fact]
        public void IngresaMuestraLoginYRegistrateSignUp()
        {
            var home = LaunchFresh(out var phone, out var settings);
            try
            {
                Assert.DoesNotContain("CRASH", phone.Execute("tap " + Pantalla.Numero(home, "Ingresa")));

                Assert.IsType<LoginPage>(Platform.Current.VisiblePage);
                var login = phone.Execute("show");
                Assert.StartsWith("LoginPage", login);
                Assert.Contains("(E-mail)", login);

                phone.Execute("back");
                Assert.DoesNotContain("CRASH", phone.Execute("tap " + Pantalla.Numero(phone.Execute("show"), "Regístrate")));

                Assert.IsType<SignUpPage>(Platform.Current.VisiblePage);
                Assert.StartsWith("SignUpPage", phone.Execute("show"));
            }
            finally
            {
                phone.Dispose();
                File.Delete(settings);
            }
        }

        /// <summary>
        /// A new settings file is a fresh install; the phone launches MainActivity on it.
        /// </summary>
        static string LaunchFresh(out Phone phone, out string settings)
        {
            settings = Path.Combine(Path.GetTempPath(), "braledex-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("SETTINGS_FILE", settings);
            phone = new Phone();
            var home = phone.Launch();

            Assert.NotNull(MainActivity.instance);
            Assert.IsType<HomePage>(Platform.Current.VisiblePage);
            Assert.StartsWith("HomePage", home);
            Assert.DoesNotContain("CRASH", home);
            return home;
        }
    }
}
