/*
 * Shows departure schedules between two stations of a route for up to three dates. Buscar fetches
 * a HorariosRutaApp, labels the first three of its InfoHorarios entries through the Dia, Fecha and
 * HasFecha properties, and keeps their dates in _date1 to _date3. The three FechaNSelected flags
 * act as radio buttons: setting one to true clears the other two and rebuilds Horarios from that
 * date's entry through SetHorarios. BuscarHardCode fills the same labels and rows from today's
 * date and the clock rather than from the service.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Resources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class HorariosViewModel : VellaroViewModelBase
    {
        
        private bool _fecha1Selected;
        private bool _fecha2Selected;
        private bool _fecha3Selected;
        private string _dia1;
        private string _dia2;
        private string _dia3;
        private string _fecha1;
        private string _fecha2;
        private string _fecha3;
        /// <summary>
        /// _date1 to _date3 hold the dates behind the three labels; SetHorarios looks them up in
        /// HorariosRutaApp.InfoHorarios by exact equality.
        /// </summary>
        private DateTime _date1;
        private DateTime _date2;
        private DateTime _date3;
        /// <summary>
        /// The HasFecha flags stay false for slots the service returned no date for; with two
        /// dates, for example, only HasFecha3 stays false.
        /// </summary>
        private bool _hasFecha1;
        private bool _hasFecha2;
        private bool _hasFecha3;
        private ObservableCollection<HorarioRuta> _horarios;
        private HorariosRutaApp _horariosRutaApp;

        

        public bool Fecha1Selected
        {
            get => _fecha1Selected;
            set
            {
                _fecha1Selected = value;
                RaisePropertyChanged("Fecha1Selected");
                // Only a true value clears the others, so the false assignments made here re-enter
                // the sibling setters without recursing further or reloading schedules.
                if (value)
                {
                    Fecha2Selected = false;
                    Fecha3Selected = false;
                    SetHorarios(_date1);
                }

            }
        }

        public bool Fecha2Selected
        {
            get => _fecha2Selected;
            set
            {
                _fecha2Selected = value;
                RaisePropertyChanged("Fecha2Selected");
                if (value)
                {
                    Fecha1Selected = false;
                    Fecha3Selected = false;
                    SetHorarios(_date2);
                }

            }
        }

        public bool Fecha3Selected
        {
            get => _fecha3Selected;
            set
            {
                _fecha3Selected = value;
                RaisePropertyChanged("Fecha3Selected");
                if (value)
                {
                    Fecha1Selected = false;
                    Fecha2Selected = false;
                    SetHorarios(_date3);
                }

            }
        }

        public string Dia1
        {
            get => _dia1;
            set
            {
                _dia1 = value;
                RaisePropertyChanged("Dia1");
            }
        }

        public string Dia2
        {
            get => _dia2;
            set
            {
                _dia2 = value;
                RaisePropertyChanged("Dia2");
            }
        }

        public string Dia3
        {
            get => _dia3;
            set
            {
                _dia3 = value;
                RaisePropertyChanged("Dia3");
            }
        }

        public string Fecha1
        {
            get => _fecha1;
            set
            {
                _fecha1 = value;
                RaisePropertyChanged("Fecha1");
            }
        }

        public string Fecha2
        {
            get => _fecha2;
            set
            {
                _fecha2 = value;
                RaisePropertyChanged("Fecha2");
            }
        }

        public string Fecha3
        {
            get => _fecha3;
            set
            {
                _fecha3 = value;
                RaisePropertyChanged("Fecha3");
            }
        }

        public bool HasFecha1
        {
            get => _hasFecha1;
            set
            {
                _hasFecha1 = value;
                RaisePropertyChanged("HasFecha1");
            }
        }
        public bool HasFecha2
        {
            get => _hasFecha2;
            set
            {
                _hasFecha2 = value;
                RaisePropertyChanged("HasFecha2");
            }
        }
        public bool HasFecha3
        {
            get => _hasFecha3;
            set
            {
                _hasFecha3 = value;
                RaisePropertyChanged("HasFecha3");
            }
        }

        /// <summary>
        /// Replaced as a whole by SetHorarios on every date change, so the view picks up the new
        /// collection through this change notification.
        /// </summary>
        public ObservableCollection<HorarioRuta> Horarios
        {
            get => _horarios;
            set
            {
                _horarios = value;
                RaisePropertyChanged("Horarios");
            }
        }

        public HorariosRutaApp HorariosRutaApp
        {
            get => _horariosRutaApp;
            set
            {
                _horariosRutaApp = value;
                RaisePropertyChanged("HorariosRutaApp");
            }
        }

        /// <summary>
        /// Starts Buscar unawaited with the route and station ids; none of them is kept as a
        /// property.
        /// </summary>
        public HorariosViewModel(long idRuta, long idEstacionInicio, long idEstacionDestino)
        {
            Horarios = new ObservableCollection<HorarioRuta>();
            Buscar(idRuta, idEstacionInicio, idEstacionDestino);
        }

        /// <summary>
        /// Rebuilds Horarios as a new collection from the InfoHorarios entry whose Fecha equals the
        /// given date, time of day included; with no match the list stays empty.
        /// </summary>
        public void SetHorarios(DateTime fecha)
        {
            Horarios = new ObservableCollection<HorarioRuta>();

            var infoHorario = HorariosRutaApp.InfoHorarios.FirstOrDefault(x => x.Fecha == fecha);

            if(infoHorario != null)
            {
                var horarios = infoHorario.Horarios;

                foreach (var horario in horarios)
                {
                    // Service hours are offsets added to today's date, so an HoraInicio of 8:30
                    // becomes today at 08:30 whichever date was selected.
                    Horarios.Add(new HorarioRuta()
                    {
                        Asientos = horario.AsientosDisponibles,
                        HoraInicio = DateTime.Today.Add(horario.HoraInicio),
                        HoraLlegada = DateTime.Today.Add(horario.HoraLlega),
                        IdRutaDia = horario.IdRutaDia,
                        IdEstacionDiaInicio = horario.IdEstacionDiaInicio,
                        IdEstacionDiaDestino = horario.IdEstacionDiaDestino

                    });
                }
            }
        }

        public async Task BuscarHardCode()
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            var fecha = DateTime.Today;
            // The label is the "Hoy" resource for today and "Mañana" for tomorrow at midnight. Any
            // other date shows its weekday name in the current culture with the first letter
            // raised, so "jueves" becomes "Jueves".
            Dia1 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
            // Two-digit day and abbreviated month, formatted with the current culture.
            Fecha1 = fecha.ToString("dd MMM");
            Fecha1Selected = true; 
            // Unlike Buscar, this leaves _date1 to _date3 and the HasFecha flags untouched.
            fecha = DateTime.Today.AddDays(1);
            Dia2 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
            Fecha2 = fecha.ToString("dd MMM");
            fecha = DateTime.Today.AddDays(2);
            Dia3 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
            Fecha3 = fecha.ToString("dd MMM");

            // Adds three sample rows: i = 0, 1 and 2 give starts at now, now + 1 h and now + 2 h,
            // arrivals one hour after each, and 0, 5 and 10 seats.
            for(int i=0; i < 3; i++)
            {
                Horarios.Add(new HorarioRuta()
                {
                    HoraInicio = DateTime.Now.AddHours(i),
                    Asientos = 5 * i,
                    HoraLlegada = DateTime.Now.AddHours(i+1)
                }); 
            }
        }

        public  async Task Buscar(long idRuta, long idEstacionInicio, long idEstacionDestino)
        {
            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            IsLoading = true;
            
            HorariosModel model = new HorariosModel();

            var result = await model.GetAsync(idRuta, idEstacionInicio, idEstacionDestino);

            Device.BeginInvokeOnMainThread(async () => {
                if (result.Error)
                {
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // Stored first, because selecting a date below calls SetHorarios, which reads
                    // HorariosRutaApp.
                    HorariosRutaApp = result.Result;

                    int i = 1;
                    DateTime fechaSelected = new DateTime();
                    // Only the first three entries get a slot; later ones fall through the switch
                    // while i keeps counting, so they are skipped. With an empty list,
                    // fechaSelected keeps the default DateTime.
                    foreach (var infoHorario in HorariosRutaApp.InfoHorarios)
                    {
                        switch (i)
                        {
                            case 1:
                                var fecha = infoHorario.Fecha;
                                // Tomorrow is matched against midnight of the next day, so a Fecha
                                // that carries a time of day gets the weekday name instead.
                                Dia1 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
                                Fecha1 = fecha.ToString("dd MMM");
                                // This runs SetHorarios before _date1 is assigned below, so it
                                // looks up the previous _date1; the SetHorarios call after the
                                // loop loads the first date's schedules.
                                Fecha1Selected = true;
                                fechaSelected = fecha;
                                HasFecha1 = true;
                                _date1 = fecha;
                                break;
                            case 2:
                                fecha = infoHorario.Fecha;
                                Dia2 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
                                Fecha2 = fecha.ToString("dd MMM");
                                HasFecha2 = true;
                                _date2 = fecha;
                                break;
                            case 3:
                                fecha = infoHorario.Fecha;
                                Dia3 = fecha.Date == DateTime.Today ? resmgr.GetString("Hoy", ci) : (fecha == DateTime.Today.AddDays(1) ? resmgr.GetString("Mañana", ci) : FirstCharToUpper(fecha.Date.ToString("dddd")));
                                Fecha3 = fecha.ToString("dd MMM");
                                HasFecha3 = true;
                                _date3 = fecha;
                                break;

                        }
                        i++;
                    }

                    SetHorarios(fechaSelected);
                }
                IsLoading = false;
            });

        }

        /// <summary>
        /// Raises only the first character, so "martes" becomes "Martes"; null or empty input
        /// throws ArgumentException instead of returning.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            if (String.IsNullOrEmpty(input))
                throw new ArgumentException("ARGH!");
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

    }
}
