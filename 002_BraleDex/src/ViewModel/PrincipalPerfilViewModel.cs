/*
 * Builds the profile menu: a list of entries, each pairing a page type with an icon and a
 * localized title, plus the current user name and app version for display. The constructor fills
 * the labels and calls Buscar once. Buscar appends entries to Pantallas in a fixed order, so the
 * list order is the menu order.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Badge;
using Plugin.VersionTracking;
using BraleDex.Entities;
using BraleDex.Models;
using BraleDex.Views;
using BraleDex.Views.Shared;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class PrincipalPerfilViewModel : VellaroViewModelBase
    {
        #region Properties
        /// <summary>
        /// Menu entries; Buscar only appends to this list, so a second call would add a duplicate
        /// set.
        /// </summary>
        private ObservableCollection<SampleCategory> _pantallas;
        public ObservableCollection<SampleCategory> Pantallas
        {
            get { return _pantallas; }
            set
            {
                _pantallas = value;
                RaisePropertyChanged(nameof(Pantallas));
            }
        }

        /// <summary>
        /// Holds the selected entry; nothing in this class reacts to the selection.
        /// </summary>
        private SampleCategory _pantallaSeleccionada;
        public SampleCategory PantallaSeleccionada
        {
            get { return _pantallaSeleccionada; }
            set
            {
                _pantallaSeleccionada = value;
                RaisePropertyChanged(nameof(PantallaSeleccionada));
            }
        }

        private string _userText;
        public string UserText
        {
            get { return _userText; }
            set
            {
                _userText = value;
                RaisePropertyChanged(nameof(UserText));
            }
        }

        private string _currentVersion;
        public string CurrentVersion
        {
            get { return _currentVersion; }
            set
            {
                _currentVersion = value;
                RaisePropertyChanged(nameof(CurrentVersion));
            }
        }
        #endregion

        #region Constructor
        public PrincipalPerfilViewModel()
        {
            Pantallas = new ObservableCollection<SampleCategory>();
            // User name taken from Settings at construction; this class does not refresh it later.
            UserText = Settings.User;

            // Prefixes the installed version, so 1.4.2 becomes v1.4.2.
            CurrentVersion = "v" + CrossVersionTracking.Current.CurrentVersion;
            Buscar();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Contains no await, so it runs to the end before returning, and IsLoading goes true and
        /// back to false within the call.
        /// </summary>
        public async Task Buscar()
        {
            // Titles are looked up in the current culture, so the menu shows in the language
            // active when it was built.
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(BraleDex.Helpers.TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
            IsLoading = true;
            // The QR reader entry comes first, and only when Settings.IdEstacion is not 0.
            if (Settings.IdEstacion != 0)
                Pantallas.Add(new SampleCategory { Page = typeof(QrLectorPage), Icon = Icon.FAQrcode, Name = resmgr.GetString("LectorQR",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(PerfilPage), Icon = Icon.FAUser, Name = resmgr.GetString("DatosPersonales",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(ViajesPage), Icon = Icon.FARoad, Name = resmgr.GetString("Viajes",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(NotificacionesPage), Icon = Icon.FABell, Name = resmgr.GetString("Notificaciones",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(ServiciosCorporativosPage), Icon = Icon.FABuildingO, Name = resmgr.GetString("ServiciosCorporativos",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(CodigoAcceso), Icon = Icon.FAQrcode, Name = resmgr.GetString("CodigoAcceso",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(MetodosPagoPage), Icon = Icon.FAMoney, Name = resmgr.GetString("MetodosdePago", ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(TerminosCondicionesPage), Icon = Icon.FAGavel, Name = resmgr.GetString("TerminosCond",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(AvisoPrivacidadPage), Icon = Icon.FAGavel, Name = resmgr.GetString("AvisoDePrivacidad",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(AboutPage), Icon = Icon.FAInfoCircle, Name = resmgr.GetString("AcercaDe",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(ChangePasswordPage), Icon = Icon.FALock, Name = resmgr.GetString("CambiarPasword",ci) });
            Pantallas.Add(new SampleCategory { Page = typeof(CerrarSesionPage), Icon = Icon.FALock, Name = resmgr.GetString("CerrarSesion",ci) });
            IsLoading = false;
        }
        #endregion
    }

    /// <summary>
    /// Data for one menu entry; Page holds a Type rather than an instance, so no page exists until
    /// something creates it from that type.
    /// </summary>
    public class SampleCategory
    {
        public string Name { get; set; }
        /// <summary>
        /// Holds an icon string from the Icon class, such as Icon.FAUser.
        /// </summary>
        public string Icon { get; set; }
        public Type Page { get; set; }
    } 
}
