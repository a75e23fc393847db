/*
 * Sends a password-recovery request for the entered email and reports the outcome in localized or
 * service-provided alerts. Success is also signalled to the view by a property-change notification
 * named "OK".
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.Multilingual;
using BraleDex.Entities;
using BraleDex.Models;
using BraleDex.Resources;
using System;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class RecoverPasswordViewModel : VellaroViewModelBase
    {
        private string _correo;
        public string Correo
        {
            get
            {
                return _correo;
            }
            set
            {
                _correo = value;
                RaisePropertyChanged("Correo");
            }
        }

        public RecoverPasswordViewModel()
        {
        }

        /// <summary>
        /// A new command is built each time the property is read. It rejects blank or
        /// whitespace-only input before any request, so IsLoading is set only when a request is
        /// actually made.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get => new RelayCommand(async () =>
            {
                var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(Helpers.TranslateExtension).GetTypeInfo().Assembly);
                var ci = CrossMultilingual.Current.CurrentCultureInfo;

                if (string.IsNullOrWhiteSpace(Correo))
                {
                    await Application.Current.MainPage.DisplayAlert("Error",
                        resmgr.GetString("ValidacionCorreo", ci),
                        "OK");
                    return;
                }

                IsLoading = true;

                var rest = new RecoverPasswordModel();
                var result = await rest.PostAsync(Correo);

                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info",
                        resmgr.GetString("RecuperarContrasenaEnviada", ci),
                        "OK");
                    // "OK" is not a property; it is raised after the user closes the confirmation
                    // alert, for a listener to act on.
                    RaisePropertyChanged("OK");
                }

                IsLoading = false;
            });
        }
    }
}
