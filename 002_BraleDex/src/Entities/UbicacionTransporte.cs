namespace BraleDex.Entities
{
    using System;

    /// <summary>
    /// A vehicle's last known position, as the locations hub sends it.
    /// </summary>
    public class UbicacionTransporte
    {
        public long IdTransporte { get; set; }

        public string Nombre { get; set; }

        public string Placa { get; set; }

        public double? Latitud { get; set; }

        public double? Longitud { get; set; }

        public DateTime FechaUbicacion { get; set; }
    }
}
