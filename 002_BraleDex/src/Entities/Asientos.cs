/*
 * Holds one bookable trip offer between two stations, with fare, seats and payment method. It also
 * exposes display strings built from the raw date, hours and fare. Only Fecha and
 * AsientosSeleccionados raise change notifications. Each of those also announces the computed
 * property that reads it, so a bound view refreshes FechaText or TarifaTotal. The other setters
 * raise nothing.
 */
namespace BraleDex.Entities
{
    using BraleDex.Annotations;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class Asientos : INotifyPropertyChanged
    {
        public string NombreEstacionInicio { get; set; }

        public string DireccionInicio { get; set; }

        public string NombreEstacionDestino { get; set; }

        public string DireccionDestino { get; set; }

        private DateTime _fecha;
        public DateTime Fecha
        {
            get => _fecha;
            set
            {
                _fecha = value;

                OnPropertyChanged("Fecha");
                // FechaText is computed from _fecha and has no setter of its own, so it has to be
                // announced here.
                OnPropertyChanged("FechaText");
            }
        }

        public TimeSpan HoraInicio { get; set; }

        public TimeSpan HoraLlegada { get; set; }

        public int AsientosDisponibles { get; set; }

        public long IdTarifa { get; set; }

        public decimal MontoTarifa { get; set; }

        public MetodoPago Metodo { get; set; }

        /// <summary>
        /// Today gives "Hoy" and tomorrow gives "Mañana". Any other date gives its weekday name in
        /// the current culture, first letter uppercased, so "lunes" becomes "Lunes".
        /// </summary>
        public string Dia => Fecha.Date == DateTime.Today ? "Hoy" : (Fecha.Date == DateTime.Today.AddDays(1) ? "Mañana" : FirstCharToUpper(Fecha.Date.ToString("dddd")));

        public string FechaText => Fecha.ToString("dd MMM");

        /// <summary>
        /// The TimeSpan is added to today's midnight to get DateTime formatting. "hh" is the
        /// 12-hour clock, so 14:30 shows as "02:30", and MeridianoText supplies the AM/PM part.
        /// </summary>
        public string HoraInicioText => DateTime.Today.Add(HoraInicio).ToString("hh:mm");

        public string HoraLlegadaText => DateTime.Today.Add(HoraLlegada).ToString("hh:mm");

        public string MeridianoText => DateTime.Today.Add(HoraInicio).ToString("tt");

        private int _asientosSeleccionados;

        public int AsientosSeleccionados
        {
            get => _asientosSeleccionados;
            set
            {
                _asientosSeleccionados = value;

                OnPropertyChanged("AsientosSeleccionados");
                // TarifaTotal is derived from this value.
                OnPropertyChanged("TarifaTotal");
            }
        }

        /// <summary>
        /// For example, 3 seats at 45.50 give 136.50. Changing MontoTarifa raises no notification.
        /// </summary>
        public decimal TarifaTotal => (AsientosSeleccionados * MontoTarifa);

        public List<Caracteristica> NecesidadesEspeciales { get; set; }

        public static string FirstCharToUpper(string input)
        {
            // Null or empty input throws ArgumentException instead of returning a value.
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException("ARGH!");
            // Only the first character is uppercased; the rest is kept as it is.
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
