/*
 * Signs the user in with an e-mail and password, and also offers a switch to registration and a
 * password reset. The constructor reads the stored Settings: a confirmed account with a stored
 * token or user name is filled in and signed in at once. An unconfirmed account only gets its user
 * name prefilled. IngresarCommand validates the fields, calls LoginModel.AutenticarUsuarioAsync
 * and, on success, marks the account registered and confirmed. Close is the signal the view
 * watches, set after a sign-in or when the user chooses to register.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Resources;
using System;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class LoginViewModel : VellaroViewModelBase
    {
        /// <summary>
        /// Set to true by IngresarCommand and RegistrarseCommand; the setter raises "Close" on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        private bool _close;
        private string _login;
        private string _password;

        public bool Close
        {
            get => _close;
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }

        public string MainText { get; set; }

        public string Password
        {
            get => _password;
            set 
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string Login
        {
            get => _login;
            set
            {
                _login = value;
                RaisePropertyChanged("Login");
            }
        }

        public LoginViewModel()
        {
            // Settings are read and a sign-in is attempted only when IsInDesignMode is false.
            if (!IsInDesignMode)
            {
                if (Settings.Confirmado)
                {
                    // Both branches do the same thing: with either a stored token or a stored user
                    // name, the saved credentials are loaded and IngresarCommand runs at once. The
                    // constructor does not wait for that sign-in to finish.
                    if (!string.IsNullOrWhiteSpace(Settings.Token))
                    {
                        Login = Settings.User;
                        Password = Settings.Password;
                        IngresarCommand.Execute(null);
                    }
                    else if (!string.IsNullOrWhiteSpace(Settings.User))
                    {
                        Login = Settings.User;
                        Password = Settings.Password;
                        IngresarCommand.Execute(null);
                    }
                }
                else
                {
                    Login = Settings.User;
                }
            }
        }

        public RelayCommand IngresarCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand, so the constructor's
                // Execute and a button binding run separate instances of the same logic.
                return new RelayCommand(async () =>
                {
                    System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                    var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

                    IsLoading = true;

                    // Login is checked before Password, so with both blank only the e-mail message
                    // shows; each early exit clears IsLoading itself.
                    if (string.IsNullOrWhiteSpace(Login))
                    {
                        await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionCorreo", ci), "OK");
                        IsLoading = false;
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(Password))
                    {
                        await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ValidacionPassword", ci), "OK");
                        IsLoading = false;
                        return;
                    }

                    LoginModel rest = new LoginModel();

                    var result = await rest.AutenticarUsuarioAsync(Login, Password);

                    if (result.Error)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                        IsLoading = false;
                        return;
                    }

                    IsLoading = false;
                    // Confirmado set here is what lets the constructor sign in automatically next
                    // time.
                    Settings.Registrado = true;
                    Settings.Confirmado = true;
                    Close = true;
                });

            }
        }

        public RelayCommand RegistrarseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Clears Registrado and the stored user and password, then raises Close.
                    Settings.Registrado = false;
                    Settings.User = "";
                    Settings.Password = "";
                    Close = true;
                });

            }
        }

        public RelayCommand RestablecerCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                   System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                   var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

                   var response = await App.Current.MainPage.DisplayAlert("Info", resmgr.GetString("RecuperarContrasenaConfirmacion", ci), resmgr.GetString("Si", ci), "No");

                   // Declining the confirmation does nothing, and IsLoading is never set.
                   if (response)
                   {
                       IsLoading = true;

                       RecoverPasswordModel rest = new RecoverPasswordModel();

                       // The login field's e-mail identifies the account whose password is reset.
                       var result = await rest.PostAsync(Login);

                       if (result.Error)
                       {
                           // Shows the generic "GuardadoError" resource rather than the service's
                           // error description.
                           await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("GuardadoError", ci), "OK");
                           IsLoading = false;
                           return;
                       }

                       await App.Current.MainPage.DisplayAlert("Info", resmgr.GetString("RecuperarContrasenaEnviada", ci), "OK");

                       IsLoading = false;
                   }
                });

            }
        }
    }
}
