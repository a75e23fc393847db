namespace BraleDex.Entities
{
    /// <summary>
    /// A point of a route: its boarding or alighting station, or a stop on the way.
    /// </summary>
    public class RutaCardPunto
    {
        public long IdRutaPunto { get; set; }

        public string Nombre { get; set; }

        public string Direccion { get; set; }

        public double Latitud { get; set; }

        public double Longitud { get; set; }
    }
}
