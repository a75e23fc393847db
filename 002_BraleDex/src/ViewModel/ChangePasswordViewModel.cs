/*
 * Checks and submits a new password. GuardarCommand tests three things in order: Password is not
 * blank, ConfirmPassword is not blank, and the two are equal. It stops with a message at the first
 * failure. Only then does it post through ChangePasswordModel. On success it stores the password
 * in Settings.Password and sets Close to true for the view to observe. Every message is Spanish
 * when the current culture's two-letter language is "es" and English otherwise.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Xamarin.Forms;
using BraleDex.Models;
using BraleDex.Entities;
using Plugin.Multilingual;

namespace BraleDex.ViewModel
{
    class ChangePasswordViewModel : VellaroViewModelBase
    {
        /// <summary>
        /// Becomes true only after a confirmed change and is never reset here, so one page instance
        /// signals closing at most once.
        /// </summary>
        bool _close = false;
        string _password;
        string _confirmPassword;

        #region Propiedades

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
            }
        }

        /// <summary>
        /// Raises a change notification so a bound view can react to a successful save.
        /// </summary>
        public bool Close
        {
            get => _close;
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }
        #endregion

        public ChangePasswordViewModel()
        {

        }

        #region Commands
        public RelayCommand GuardarCommand => new RelayCommand(async () =>
                                                               {
                                                                   // IsNullOrWhiteSpace rejects null, empty and
                                                                   // whitespace-only input such as "   ".
                                                                   if (String.IsNullOrWhiteSpace(Password))
                                                                   {
                                                                       // Any language other than "es" gets English, for
                                                                       // example "fr" or "pt".
                                                                       if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                                                                       {
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "You must enter the password.", "OK");

                                                                       }
                                                                       else
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "Debe ingresar la contraseña.", "OK");
                                                                       return;
                                                                   }

                                                                   // Runs only after Password passed its check, so a
                                                                   // missing confirmation is reported only when a
                                                                   // password is present.
                                                                   if (String.IsNullOrWhiteSpace(ConfirmPassword))
                                                                   {
                                                                       if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                                                                       {
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "You must enter the password confirmation.", "OK");

                                                                       }
                                                                       else
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "Debe ingresar la confirmación de la contraseña.", "OK");
                                                                       return;
                                                                   }

                                                                   // The comparison is ordinal and case-sensitive, so
                                                                   // "Abc" and "abc" differ, and so do "abc " and
                                                                   // "abc".
                                                                   if (Password != ConfirmPassword)
                                                                   {
                                                                       if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                                                                       {
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "Passwords do not match.", "OK");

                                                                       }
                                                                       else
                                                                           await Application.Current.MainPage.DisplayAlert("Error", "Las contraseñas no coinciden.", "OK");
                                                                       return;
                                                                   }

                                                                   // Validation failures return before this line, so
                                                                   // the form stays enabled for correction and no
                                                                   // request is sent.
                                                                   IsLoading = true;
                                                                   ChangePasswordModel rest = new ChangePasswordModel();
                                                                   // Only Password is posted. The confirmation is used
                                                                   // only for the local match check.
                                                                   var result = await rest.PostAsync(Password);

                                                                   if (result.Error)
                                                                   {
                                                                       //If any error received.
                                                                       if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                                                                       {
                                                                           // The result carries a description in each language,
                                                                           // and the English one is chosen for every
                                                                           // non-Spanish culture.
                                                                           await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescriptionEn, "OK");

                                                                       }
                                                                       else
                                                                           await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                                                                   }
                                                                   else
                                                                   {
                                                                       if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                                                                       {
                                                                           await Application.Current.MainPage.DisplayAlert("Info", "The password was updated correctly.", "OK");

                                                                       }
                                                                       else
                                                                           await Application.Current.MainPage.DisplayAlert("Correcto", "La contraseña se actualizó correctamente", "OK");
                                                                       // The stored password is updated only after the
                                                                       // server reports success, so a failed change leaves
                                                                       // the old value in Settings.
                                                                       Settings.Password = Password;
                                                                       Close = true;
                                                                   }

                                                                   // Runs after both the error and the success branch.
                                                                   // It is never reached by the validation returns,
                                                                   // which never set IsLoading.
                                                                   IsLoading = false;
                                                               });
        #endregion


    }
}
