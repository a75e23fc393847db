/*
 * Backs a code-reader screen with three cascading catalog levels: events, then the venues of the
 * chosen event, then the sessions of the chosen venue. Each level is fetched through
 * QrLectorModel.GetAsync with the parent id (0 for events) and a level number of 1, 2 or 3. Errors
 * are shown in Spanish when the UI language is "es" and in English otherwise. Once a venue is
 * chosen, EnterCode sends the cleaned code with the venue id and optional session id. It then
 * stores the returned registration and signals success with a "CodigoCorrecto" property-change
 * notification.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Multilingual;
using BraleDex.Entities;
using BraleDex.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.ViewModel
{
    public class QrLectorViewModel : VellaroViewModelBase
    {
        private List<LectorCatalogo> _eventos;
        public List<LectorCatalogo> Eventos
        {
            get
            {
                return _eventos;
            }
            set
            {
                _eventos = value;
                RaisePropertyChanged("Eventos");
            }
        }
        private List<LectorCatalogo> _sedes;
        public List<LectorCatalogo> Sedes
        {
            get
            {
                return _sedes;
            }
            set
            {
                _sedes = value;
                RaisePropertyChanged("Sedes");
            }
        }
        private List<LectorCatalogo> _sesiones;
        public List<LectorCatalogo> Sesiones
        {
            get
            {
                return _sesiones;
            }
            set
            {
                _sesiones = value;
                RaisePropertyChanged("Sesiones");
            }
        }
        private LectorCatalogo _selectedEvento;
        public LectorCatalogo SelectedEvento
        {
            get
            {
                return _selectedEvento;
            }
            set
            {
                _selectedEvento = value;
                RaisePropertyChanged("SelectedEvento");
            }
        }
        private LectorCatalogo _selectedSede;
        public LectorCatalogo SelectedSede
        {
            get
            {
                return _selectedSede;
            }
            set
            {
                _selectedSede = value;
                RaisePropertyChanged("SelectedSede");
            }
        }
        private LectorCatalogo _selectedSesion;
        public LectorCatalogo SelectedSesion
        {
            get
            {
                return _selectedSesion;
            }
            set
            {
                _selectedSesion = value;
                RaisePropertyChanged("SelectedSesion");
            }
        }

        public Registro Registro { get; set; }

        /// <summary>
        /// The lists start empty so bindings never see null; the event load is started without
        /// being awaited.
        /// </summary>
        public QrLectorViewModel()
        {
            Eventos = new List<LectorCatalogo>();
            Sedes = new List<LectorCatalogo>();
            Sesiones = new List<LectorCatalogo>();
            BuscarEventos();
        }

        public async Task BuscarEventos()
        {
            IsLoading = true;

            var model = new QrLectorModel();
            var result = await model.GetAsync(0, 1);

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error",
                    CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "es" ? result.ErrorDescription : result.ErrorDescriptionEn,
                    "OK");
            }
            else
            {
                // Events are appended rather than replaced, so calling BuscarEventos again adds to
                // the list already there.
                foreach (var evento in result.Result)
                {
                    Eventos.Add(evento);
                }
                // The notification is needed because adding to a List raises no change event of
                // its own; the instance stays the same.
                RaisePropertyChanged("Eventos");
            }

            IsLoading = false;
        }

        public async Task BuscarSedes()
        {
            IsLoading = true;

            var model = new QrLectorModel();
            // Needs SelectedEvento to be set; its Id is the parent key and 2 is the venue level.
            var result = await model.GetAsync(SelectedEvento.Id, 2);

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error",
                    CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "es" ? result.ErrorDescription : result.ErrorDescriptionEn,
                    "OK");
            }
            else
            {
                // Venues are cleared first, so picking another event replaces the list. The chosen
                // venue and the session list are left as they were.
                Sedes.Clear();
                foreach (var sede in result.Result)
                {
                    Sedes.Add(sede);
                }
                RaisePropertyChanged("Sedes");
            }

            IsLoading = false;
        }

        public async Task BuscarSesiones()
        {
            IsLoading = true;

            var model = new QrLectorModel();
            // Needs SelectedSede to be set; level 3 asks for that venue's sessions.
            var result = await model.GetAsync(SelectedSede.Id, 3);

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error",
                    CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "es" ? result.ErrorDescription : result.ErrorDescriptionEn,
                    "OK");
                // "CloseError" is not a property here; the notification is a signal to a listener,
                // raised only after the user dismisses the alert.
                RaisePropertyChanged("CloseError");
            }
            else
            {
                Sesiones.Clear();
                foreach (var sesion in result.Result)
                {
                    Sesiones.Add(sesion);
                }
                RaisePropertyChanged("Sesiones");
            }

            IsLoading = false;
        }

        public async Task EnterCode(string codigo)
        {
            // Strips tabs and line breaks that a scanner or keyboard may append; for example,
            // "ABC123\r\n" becomes "ABC123".
            codigo = codigo.Replace("\t", "");
            codigo = codigo.Replace("\n", "");
            codigo = codigo.Replace("\r", "");
            codigo = codigo.Replace(System.Environment.NewLine, "");
            // The venue check comes before IsLoading is set, so a missing venue shows the prompt
            // without touching the loading state.
            if (SelectedSede == null)
            {
                await Application.Current.MainPage.DisplayAlert("Error", 
                    CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es" ? "You must select a venue" : "Debe seleccionar una sede.",  
                    "OK");
                return;
            }
            IsLoading = true;
            var model = new QrLectorModel();
            // With no session chosen, the session id sent is 0.
            var result = await model.PostAsync(codigo, SelectedSede.Id, SelectedSesion?.Id ?? 0);

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", 
                    CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "es" ? result.ErrorDescription : result.ErrorDescriptionEn,  
                    "OK");
            }
            else
            {
                Registro = result.Result;
                // "CodigoCorrecto" is a signal like "CloseError"; listeners read Registro when it
                // arrives.
                RaisePropertyChanged("CodigoCorrecto");
            }

            IsLoading = false;
        }
    }
}
