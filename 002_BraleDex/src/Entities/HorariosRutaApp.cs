/*
 * Defines a nested schedule: a route's start and destination, then a list of departures for each
 * date. Each departure has start and arrival times and the free seats. Times are TimeSpan offsets,
 * so the calendar date comes from the enclosing InfoHorariosApp.
 */
using System;
using System.Collections.Generic;

namespace BraleDex.Entities
{
    public class HorariosRutaApp
    {
        public string DireccionInicio { get; set; }

        public string DireccionDestino { get; set; }

        public string NombreEstacionInicio { get; set; }

        public string NombreEstacionDestino { get; set; }

        public List<InfoHorariosApp> InfoHorarios { get; set; }
    }

    public class InfoHorariosApp
    {
        public DateTime Fecha { get; set; }
        public List<HorariosApp> Horarios { get; set; }
    }

    public class HorariosApp
    {
        public long IdRutaDia { get; set; }
        public long IdEstacionDiaInicio { get; set; }
        public long IdEstacionDiaDestino { get; set; }
        public TimeSpan HoraInicio { get; set; }
        public TimeSpan HoraLlega { get; set; }
        public int AsientosDisponibles { get; set; }
    }
}
