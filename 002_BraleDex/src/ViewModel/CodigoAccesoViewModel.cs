/*
 * Fetches an access code when constructed and, once it arrives, runs a two-minute countdown
 * exposed as Minute and Second strings for the view to bind. Buscar calls
 * CodigoAccesoModel.GetAsync, then switches to the main thread. There it either shows the error
 * and raises "CloseError", or stores the Codigo and starts ShowingTimer. The countdown raises
 * "Close" when it ends, and Activo decides whether each tick waits a second.
 */
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class CodigoAccesoViewModel : VellaroViewModelBase
    {
        private Codigo _codigo;
        private string _second;
        private string _minute;

        public string Second
        {
            get => _second;
            set
            {
                _second = value;
                RaisePropertyChanged("Second");
            }
        }

        public string Minute
        {
            get => _minute;
            set
            {
                _minute = value;
                RaisePropertyChanged("Minute");
            }
        }

        public Codigo Codigo
        {
            get => _codigo;
            set
            {
                _codigo = value;
                RaisePropertyChanged("Codigo");
            }
        }

        /// <summary>
        /// Read before every tick; when false the countdown skips its one-second waits, so the
        /// remaining ticks run straight through to "00:00" and "Close". It raises no change
        /// notification.
        /// </summary>
        public bool Activo { get; set; }

        public CodigoAccesoViewModel()
        {
            Activo = true;
            Codigo = new Codigo();
            // A "-" placeholder is shown until Buscar stores the fetched code; Buscar is started
            // without being awaited, so the constructor returns before the fetch ends.
            Codigo.Hash = "-";
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;

            CodigoAccesoModel model = new CodigoAccesoModel();

            var result = await model.GetAsync();

            Device.BeginInvokeOnMainThread(async () => {
                if (result.Error)
                {
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                    // Raised only after the user dismisses the alert, since DisplayAlert is
                    // awaited first.
                    RaisePropertyChanged("CloseError");
                }
                else
                {
                    Codigo = result.Result;

                    ShowingTimer();
                }
                IsLoading = false;
            });

        }

        private async void ShowingTimer()
        {
            int minutesDone = 0;
            // The outer loop runs for minute 1 and then minute 0. The minutesDone counter reaches 2 only
            // after the second pass, so the break happens when the countdown ends.
            for (int minute = 1; minute >= 0;  minute--)  //parent loop
            {
                for (int second = 59; second >= 0; second--) ////this inner loop will execute entirely
                {
                    // Pads single digits so second 5 shows as "05"; with Minute always "0" plus 1
                    // or 0, the display runs from "01:59" down to "00:00".
                    if (second < 10)
                    {
                        Second = "0" + second;
                    }
                    else
                    {
                        Second = Convert.ToString(second);
                    }

                    Minute = "0" + minute;

                    if (Activo)
                        await Task.Delay(1000);
                }

                minutesDone = minutesDone + 1;
                if (minutesDone == 2)
                {
                    RaisePropertyChanged("Close");
                    break;
                }
            }
        }
    }
}
