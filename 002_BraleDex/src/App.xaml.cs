/*
 * Chooses the root page from the stored registration and confirmation flags, and swaps it as the
 * user moves through the home, sign-up, login and root pages. Each page raises an event when its
 * step is done. The handler for that event detaches itself and calls SetMainPage again. Lifecycle
 * overrides start App Center and keep a stopwatch running while the app is in the foreground.
 */
using BraleDex.Entities;
using BraleDex.Resources;
using BraleDex.Views;
using BraleDex.Views.Navigation;
using System;
using System.Diagnostics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace BraleDex
{
    public partial class App : Application
    {
        public static MasterDetailPage MasterDetailPage;
        private static readonly Stopwatch stopWatch = new Stopwatch();

        public App()
        {
            InitializeComponent();

            // Set before SetMainPage so the first page is built after the device culture is in
            // place.
            AppResources.Culture = CrossMultilingual.Current.DeviceCultureInfo;
            SetMainPage();

            MessagingCenter.Subscribe<HomePage>(this, "Login", sender =>
            {
                // The swap is posted to the main thread because replacing MainPage changes the UI.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage = new LoginPage();
                    ((LoginPage) MainPage).LoginConfirmado += LoginOnLoginConfirmado;
                });
            });

            MessagingCenter.Subscribe<HomePage>(this, "SignUp", sender =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage = new SignUpPage();
                    ((SignUpPage)MainPage).RegistroCompletado += SignUpOnRegistroCompletado;
                });
            });
        }

        /// <summary>
        /// Detaching first leaves the discarded page with no handler pointing back at App; the
        /// flags then decide the next page.
        /// </summary>
        private void SignUpOnRegistroCompletado(object sender, EventArgs eventArgs)
        {
            ((SignUpPage)sender).RegistroCompletado -= SignUpOnRegistroCompletado;
            SetMainPage();
        }

        /// <summary>
        /// Not registered gives HomePage. Registered and confirmed gives RootPage, whose
        /// CerrarSesion event re-runs this method. Registered but unconfirmed gives LoginPage,
        /// whose LoginConfirmado event does the same.
        /// </summary>
        private void SetMainPage()
        {
            if (Settings.Registrado == false)
            {
                MainPage = new HomePage();
            }
            else
            {
                if (Settings.Confirmado)
                {
                    MainPage = new RootPage();
                    ((RootPage)MainPage).CerrarSesion += RootPageOnCerrarSesion;
                }
                else
                {
                    MainPage = new LoginPage();
                    ((LoginPage)MainPage).LoginConfirmado += LoginOnLoginConfirmado;
                }
            }

            MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
        }

        private void RootPageOnCerrarSesion(object sender, EventArgs eventArgs)
        {
            ((RootPage)sender).CerrarSesion -= RootPageOnCerrarSesion;
            SetMainPage();
        }

        private void LoginOnLoginConfirmado(object sender, EventArgs eventArgs)
        {
            ((LoginPage)sender).LoginConfirmado -= LoginOnLoginConfirmado;
            SetMainPage();
        }

        protected override void OnStart()
        {
            AppCenter.Start("android={Your Android App secret here};" +
                            "ios={Your iOS App secret here}",
                typeof(Analytics), typeof(Crashes));

            if (!stopWatch.IsRunning)
            {
                stopWatch.Start();
            }

            // Ticks once a second. Once 10 or more seconds have passed, the stopwatch restarts
            // from zero, so its reading cycles within roughly 0 to 10 s.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (stopWatch.IsRunning && stopWatch.Elapsed.Seconds >= 10)
                {
                    stopWatch.Restart();
                }

                return true; //runs again, or false to stop
            });
        }
        protected override void OnSleep()
        {
            // Reset stops the stopwatch and zeroes it, so the timer check fails while asleep and
            // OnResume counts from zero.
            stopWatch.Reset();
        }

        protected override void OnResume()
        {
            stopWatch.Start();
        }
    }
}
