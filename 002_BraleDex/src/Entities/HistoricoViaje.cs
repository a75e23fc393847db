/*
 * Describes one trip of a client: stations, fare amounts, payment, status, driver and coordinates.
 * It also exposes formatted date and time strings for display. Every property is a plain
 * auto-property or computed, so nothing here raises PropertyChanged. Monto picks the final charge
 * when one is set and falls back to the total otherwise.
 */
namespace BraleDex.Entities
{
    using BraleDex.Annotations;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class HistoricoViaje : INotifyPropertyChanged
    {
        public int Id { get; set; }

        public int IdCliente { get; set; }

        public string EstacionInicio { get; set; }

        public string EstacionFin { get; set; }

        public DateTime Fecha { get; set; }

        public TimeSpan HoraInicio { get; set; }

        public TimeSpan HoraFin { get; set; }

        public int Asientos { get; set; }

        public decimal MontoTotal { get; set; }

        public decimal MontoTarifa { get; set; }

        public decimal? MontoFinal { get; set; }

        public string MetodoPago { get; set; }

        public decimal DistanciaRecorrida { get; set; }

        public string Estatus { get; set; }

        public bool Cancelable { get; set; }

        public decimal LatitudInicio { get; set; }

        public decimal LongitudInicio { get; set; }

        public decimal LatitudFin { get; set; }

        public decimal LongitudFin { get; set; }

        public string DireccionInicio { get; set; }

        public string DireccionFin { get; set; }

        public string Comentarios { get; set; }

        public string TagVehiculo { get; set; }

        public string NecesidadesEspeciales { get; set; }

        public string Conductor { get; set; }

        public string FotoConductor { get; set; }

        public string MeridianoText => DateTime.Today.Add(HoraInicio).ToString("tt");

        /// <summary>
        /// Today gives "Hoy" and tomorrow gives "Mañana". Any other date gives its weekday name in
        /// the current culture with the first letter uppercased.
        /// </summary>
        public string Dia => Fecha.Date == DateTime.Today ? "Hoy" : (Fecha.Date == DateTime.Today.AddDays(1) ? "Mañana" : FirstCharToUpper(Fecha.Date.ToString("dddd")));

        public string FechaText => Fecha.ToString("dd MMM");

        /// <summary>
        /// Adding the TimeSpan to today's midnight allows 12-hour "hh:mm" formatting. For example,
        /// 18:05 shows as "06:05", and the AM/PM designator comes from MeridianoText.
        /// </summary>
        public string HoraInicioText => DateTime.Today.Add(HoraInicio).ToString("hh:mm");

        public string HoraFinText => DateTime.Today.Add(HoraFin).ToString("hh:mm");

        public static string FirstCharToUpper(string input)
        {
            // Throws on null or empty input instead of returning it.
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException("ARGH!");
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        /// <summary>
        /// MontoFinal wins when present. With MontoTotal 120 and MontoFinal 95 the result is 95;
        /// with MontoFinal null it is 120.
        /// </summary>
        public decimal Monto => MontoFinal ?? MontoTotal;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
