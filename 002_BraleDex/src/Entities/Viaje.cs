namespace BraleDex.Entities
{
    using System;

    /// <summary>
    /// A booked trip in the user's list, upcoming or finished.
    /// </summary>
    public class Viaje
    {
        public long IdRutaCliente { get; set; }

        public bool Terminado { get; set; }

        public DateTime Fecha { get; set; }

        public string FechaString { get; set; }

        public decimal Costo { get; set; }

        public ViajePunto Origen { get; set; }

        public ViajePunto Destino { get; set; }
    }

    /// <summary>
    /// The boarding or alighting station of a trip, with its time of day.
    /// </summary>
    public class ViajePunto
    {
        public string Nombre { get; set; }

        public string Direccion { get; set; }

        public TimeSpan Hora { get; set; }

        public string HoraString { get; set; }
    }
}
