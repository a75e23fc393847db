/*
 * Holds a finished trip that is waiting for a rating, with its origin, destination and start and
 * end times. The date text uses the app's culture from the multilingual plugin; the hour strings
 * use the thread culture on a 12-hour clock.
 */
using Plugin.Multilingual;

namespace BraleDex.Entities
{
    using System;

    public class CalificacionPendiente
    {
        public long IdRutaCliente { get; set; }

        public string NombreOrigen { get; set; }

        public string DireccionOrigen { get; set; }

        public string NombreDestino { get; set; }

        public string DireccionDestino { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime FechaFin { get; set; }

        public string FechaString => FechaInicio.ToString("D", CrossMultilingual.Current.CurrentCultureInfo);
        public string HoraInicioString => FechaInicio.ToString("hh:mm tt");
        public string HoraFinString => FechaFin.ToString("hh:mm tt");
    }
}
