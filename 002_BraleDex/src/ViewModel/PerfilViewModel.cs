/*
 * Drives the profile screen: it loads the user's profile, lets them replace the photo from the
 * camera or the gallery, and saves the edited profile after local checks. Buscar replaces User
 * with the server copy on the UI thread. Both photo methods store the image bytes in User.Foto and
 * publish a preview through Image. Guardar validates User and posts it, so a new photo reaches the
 * server only when the profile is saved.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class PerfilViewModel : VellaroViewModelBase
    {
        #region Properties

        private ProfileUser _user;
        /// <summary>
        /// Bound to the form; the constructor sets an empty instance so bindings have an object
        /// before Buscar replaces it.
        /// </summary>
        public ProfileUser User
        {
            get { return _user; }
            set
            {
                _user = value;
                RaisePropertyChanged(nameof(User));
            }
        }

        private ImageSource _image;
        /// <summary>
        /// Preview of a newly chosen photo; only TakePicture and PickPicture set it.
        /// </summary>
        public ImageSource Image
        {
            get { return _image; }
            set
            {
                _image = value;
                RaisePropertyChanged(nameof(Image));
            }
        }

        #endregion

        #region Constructor
        public PerfilViewModel()
        {
            User = new ProfileUser();
            // The load starts without being awaited, so User stays the empty placeholder until the
            // answer arrives.
            Buscar();
        }
        #endregion

        #region Methods
        public async Task Buscar()
        {
            IsLoading = true;
            var model = new PerfilModel();
            RootObject<ProfileUser> result = await model.GetAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    // Swaps in the server's object, so edits made to the placeholder before this
                    // point are discarded.
                    User = result.Result;
                }
                IsLoading = false;
            });
        }

        public async Task TakePicture()
        {
            // Localized alert text comes from the app resource file in the current culture.
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            // Plugin.Media must be initialized before its availability flags are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable ||
               !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoCamara",ci), "OK");
                return;
            }
            // Uses the front camera, does not save to the album, and takes a medium-size photo at
            // compression quality 30.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Front,
                CompressionQuality = 30,
                PhotoSize = PhotoSize.Medium,
            });
            // A null file, as when the user cancels, leaves the profile unchanged.
            if (file == null)
            {
                return;
            }
            byte[] imageBytes;
            using (var memoryStream = new MemoryStream())
            {
                int count = 0;
                using (var foto = file.GetStream())
                    foto.CopyTo(memoryStream);
                imageBytes = memoryStream.ToArray();
                // If the first read is empty, the stream is read again, up to ten checks in all,
                // with a one-second pause after each retry. A photo that appears on the second
                // retry therefore costs two seconds. Once bytes exist, the later passes do
                // nothing, and if every read is empty an empty array is stored.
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
            // The media file is released only after its bytes are copied.
            file.Dispose();
            // The bytes go into the profile for upload on save; the preview gets a new stream
            // over the same array each time it reads.
            User.Foto = imageBytes;
            Image = ImageSource.FromStream(() => new MemoryStream(imageBytes));
        }

        /// <summary>
        /// Same flow as TakePicture for a gallery pick, with no camera check and the same medium
        /// size at quality 30.
        /// </summary>
        public async Task PickPicture()
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            await CrossMedia.Current.Initialize();

            // Shows the NoPermisos message when picking isn't supported.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoPermisos",ci), "OK");
                return;
            }
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 30,
            });
            if (file == null)
            {
                return;
            }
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
        }

        /// <summary>
        /// Checks run in order, and the first failure shows its message and stops: first name,
        /// paternal surname, birth date, address, mobile phone.
        /// </summary>
        public async Task Guardar()
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            
            if (String.IsNullOrWhiteSpace(User.Nombres))
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NombreObligatorio",ci), "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(User.ApellidoPaterno))
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ApellidoObligatorio", ci), "OK");
                return;
            }
            // Birth date must be before today: today's date or any later one is rejected, while
            // yesterday passes.
            if(User.FechaNacimiento > DateTime.Now.Date || User.FechaNacimiento == DateTime.Now.Date)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("FechaIncorrecta", ci), "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(User.Direccion))
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("AgregarDireccion", ci), "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(User.TelefonoMovil))
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("AgregarTelefono", ci), "OK");
                return;
            }
            IsLoading = true;
            var model = new PerfilModel();
            // Unlike Buscar, the result is handled on the calling thread, and IsLoading is cleared
            // only after the user dismisses the alert.
            RootObject<long> result = await model.PostAsync(User);
            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Info", resmgr.GetString("GuardadoExito",ci), "OK");
            }
            IsLoading = false;
        }
        #endregion

        #region Relay Commands

        public RelayCommand GuardarCommand
        {
            get
            {
                // Each read of GuardarCommand builds a new command that awaits Guardar.
                return new RelayCommand(async () => 
                {
                    await Guardar();
                });
            }
        }

        #endregion
    }
}
