/*
 * Drives a sign-up form. It takes a profile photo from the camera or the gallery, checks the
 * fields of a SignUpUser, and posts it to the server through SignUpModel. Both photo methods read
 * the chosen media into a byte array, store it in User.Foto, expose it as Image and then set
 * CheckPicture. Registrarse checks the fields in a fixed order and stops with an alert at the
 * first failure. If every check passes it posts, and on success it saves the login to Settings and
 * sets Close. Message text is either a hard-coded Spanish and English pair, picked by the current
 * culture's two-letter code, or a string from the AppResources resource set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
using GalaSoft.MvvmLight.Command;
using Plugin.VersionTracking;
using BraleDex.Entities;
using Xamarin.Forms;
using BraleDex.Models;
using System.Globalization;
using System.Resources;
using BraleDex.Helpers;
using Plugin.Multilingual;
using Plugin.Badge;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;

namespace BraleDex.ViewModel
{
	/// <summary>
	/// The view can bind TakePictureCommand and RegistrarseCommand directly, and both hand off to
	/// the public async methods below.
	/// </summary>
	public class SignUpViewModel : VellaroViewModelBase
	{
		private bool _close;
		/// <summary>
		/// This is a plain auto-property that raises no change notification, and Registrarse reads
		/// it only after every other field check has passed.
		/// </summary>
		public bool AceptoTerminos { get; set; }
		/// <summary>
		/// Set to true only after a successful registration, and each set raises a change
		/// notification for whatever is bound to it.
		/// </summary>
		public bool Close
		{
			get
			{
				return this._close;
			}
			set
			{
				this._close = value;
				RaisePropertyChanged("Close");
			}
		}

		private SignUpUser _user;
		/// <summary>
		/// Holds the form data. The photo methods fill Foto, and Registrarse fills IdCliente and
		/// Culture just before posting it.
		/// </summary>
		public SignUpUser User
		{
			get
			{
				return this._user;
			}
			set
			{
				this._user = value;
				RaisePropertyChanged("User");
			}
		}

		private ImageSource _image;
		public ImageSource Image
		{
			get
			{
				return this._image;
			}
			set
			{
				this._image = value;
				RaisePropertyChanged("Image");
			}
		}

		/// <summary>
		/// Stays false from construction until one of the photo methods has stored image bytes.
		/// </summary>
		private bool _checkPicture;
		public bool CheckPicture
		{
			get
			{
				return this._checkPicture;
			}
			set
			{
				this._checkPicture = value;
				RaisePropertyChanged("CheckPicture");
			}
		}

        public int IdCliente { get; set; }

		/// <summary>
		/// Starts with an empty SignUpUser, so Registrarse always has a non-null User to check.
		/// </summary>
		public SignUpViewModel()
		{
			this.IsLoading = false;
			this.CheckPicture = false;
			this.User = new SignUpUser();
		}

       
		/// <summary>
		/// Takes a small photo from the front camera at compression quality 90, without saving it
		/// to the album, and keeps its bytes in User.Foto and Image.
		/// </summary>
		public async Task TakePicture()
		{
			await CrossMedia.Current.Initialize();
			// With no usable camera it shows an alert and returns. Every language other than
			// Spanish gets the English text.
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
				{
					await Application.Current.MainPage.DisplayAlert("Error", "No available camera was found", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "No se encontró una cámara disponible", "OK");
				}
				return;
			}
			var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
			{
				SaveToAlbum = false,
				DefaultCamera = CameraDevice.Front,
				CompressionQuality = 90,
				PhotoSize = PhotoSize.Small,
			});

			// A null result returns early and leaves User, Image and CheckPicture unchanged.
			if (file == null) { return; }

			byte[] imageBytes;
			using (var memoryStream = new MemoryStream())
			{
				int count = 0;
				using (var foto = file.GetStream())
					foto.CopyTo(memoryStream);
				imageBytes = memoryStream.ToArray();

				// The loop always runs ten times but acts only while the copied bytes are empty.
				// Each such pass copies the stream again into the same memory stream and waits one
				// second. An empty read is therefore retried at most ten times, for about ten
				// seconds, and whatever bytes result are used afterwards, even if still empty.
				while (count < 10)
				{
					if (imageBytes.Count() == 0)
					{
						using (var foto = file.GetStream())
							foto.CopyTo(memoryStream);
						imageBytes = memoryStream.ToArray();
						await Task.Delay(1000);
					}
					count++;
				}
			}
			// The media file is disposed once its bytes are copied out, and only imageBytes is
			// used after this point.
			file.Dispose();
			User.Foto = imageBytes;

			// Each read of the source gets a new stream over the same bytes.
			Image = ImageSource.FromStream(() => new MemoryStream(imageBytes));

            CheckPicture = true;
		}

		/// <summary>
		/// Follows the same steps as TakePicture but picks from the gallery, using a medium-size
		/// photo at compression quality 30. If picking is not supported, the alert text is the
		/// NoPermisos resource for the current culture.
		/// </summary>
		public async Task PickPicture()
		{
			ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
			CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
			await CrossMedia.Current.Initialize();

			if (!CrossMedia.Current.IsPickPhotoSupported)
			{
				await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoPermisos", ci), "OK");
				return;
			}

			var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
			{
				PhotoSize = PhotoSize.Medium,
				CompressionQuality = 30
			});

			if (file == null) { return; }

			byte[] imageBytes;
			using (var memoryStream = new MemoryStream())
			{
				int count = 0;
				using (var foto = file.GetStream())
					foto.CopyTo(memoryStream);
				imageBytes = memoryStream.ToArray();

				while (count < 10)
				{
					if (imageBytes.Count() == 0)
					{
						using (var foto = file.GetStream())
							foto.CopyTo(memoryStream);
						imageBytes = memoryStream.ToArray();
						await Task.Delay(1000);
					}
					count++;
				}
			}
			file.Dispose();
			User.Foto = imageBytes;

			Image = ImageSource.FromStream(() => new MemoryStream(imageBytes));
			CheckPicture = true;
		}

		/// <summary>
		/// Checks Nombres, ApellidoPaterno, Correo, FechaNacimiento, Direccion and AceptoTerminos
		/// in that order. The first failure shows one alert and returns without posting.
		/// </summary>
		public async Task Registrarse()
		{
			ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
			CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
			if (string.IsNullOrWhiteSpace(this.User.Nombres))
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
				{
					await Application.Current.MainPage.DisplayAlert("Error", "The name is necessary.", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "El nombre es obligatorio.", "OK");
				}
				return;
			}
			if (string.IsNullOrWhiteSpace(this.User.ApellidoPaterno))
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
				{
					await Application.Current.MainPage.DisplayAlert("Error", "The surname is necessary", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "El apellido es obligatorio", "OK");
				}
				return;
			}
			if (string.IsNullOrWhiteSpace(this.User.Correo))
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
				{
					await Application.Current.MainPage.DisplayAlert("Error", "The e-mail is necessary", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "El correo es obligatorio", "OK");
				}
				return;
			}
			// Rejects a birth date of today or later. For example, a FechaNacimiento equal to
			// DateTime.Now.Date fails here, while yesterday's date passes.
			if (this.User.FechaNacimiento != null && (this.User.FechaNacimiento > DateTime.Now.Date || this.User.FechaNacimiento == DateTime.Now.Date))
			{
				await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("FechaIncorrecta", ci), "OK");
				return;
			}

			// A missing date gets the same FechaIncorrecta message as a date that is too late.
			if (this.User.FechaNacimiento == null)
			{
				await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("FechaIncorrecta", ci), "OK");
				return;
			}

			if (string.IsNullOrWhiteSpace(this.User.Direccion))
			{
				await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("AgregarDireccion", ci), "OK");
				return;
			}

			if (AceptoTerminos == false)
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
				{
					await Application.Current.MainPage.DisplayAlert("Info", "You must accept the terms and conditions.", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Información", "Debe aceptar los términos y condiciones.", "OK");
				}
				return;
			}
			// IdCliente is always set to 1 here, and that value is the one saved to Settings on
			// success. Culture sends the current two-letter language code.
			this.User.IdCliente = 1;
            this.User.Culture = CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;
			this.IsLoading = true;
			SignUpModel model = new SignUpModel();
			RootObject<int> result = await model.PostAsync(User);

            // PostAsync returns a RootObject<int> whose Error flag picks the branch. On failure
            // the alert shows ErrorDescriptionEn or ErrorDescription, depending on the language.
            if (result.Error)
            {

                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescriptionEn, "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
            }
            else
            {
                // On success Registrado becomes true, and the posted Correo and Password are kept
                // in Settings together with IdCliente.
                Settings.Registrado = true;
                Settings.User = this.User.Correo;
                Settings.Password = this.User.Password;
                Settings.IdCliente = this.User.IdCliente;

                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "An email will be sent to your email address to confirm your registration", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Correcto", "Se enviara un email a su direccion de correo para confirmar su registro", "OK");
                }

                // Close is set only after the confirmation alert is dismissed, because that alert
                // is awaited.
                Close = true;

            }

            // Runs after either branch, so the loading flag is cleared on both success and server
            // error.
            this.IsLoading = false;
		}

        /// <summary>
        /// Each read of this property builds a new RelayCommand. The command shows an action sheet
        /// whose labels match the current language, then compares the tapped label with the same
        /// array. A cancel tap, or any other result, matches neither option, so nothing happens.
        /// </summary>
        public RelayCommand TakePictureCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    string[] opciones = new[] { "Camara", "Galeria" };
                    string[] options = new[] { "Camera", "Gallery" };

                    string answer = "";
                    if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                    {
                        answer = await Application.Current.MainPage.DisplayActionSheet("How do you want to continue?", "Cancel", null, options);

                            if (answer == "Camera")
                            {
                                await TakePicture();
                            }
                            else if (answer == "Gallery")
                            {
                                await PickPicture();
                            }
                    }
                    else
                    {
                        answer = await Application.Current.MainPage.DisplayActionSheet("¿Como desea continuar?", "Cancelar", null, opciones);

                            if (answer == "Camara")
                            {
                                await TakePicture();
                            }
                            else if (answer == "Galeria")
                            {
                                await PickPicture();
                            }
                    }

                });
            }
        }

        /// <summary>
        /// Wraps Registrarse in an async lambda, so whoever runs the command does not wait for the
        /// registration to finish.
        /// </summary>
        public RelayCommand RegistrarseCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await Registrarse();

                });
            }
        }


    }
}
