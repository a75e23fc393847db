namespace BraleDex.Entities
{
    /// <summary>
    /// A vehicle of a corporate service; its position is null while unknown.
    /// </summary>
    public class TransporteServicio
    {
        public long IdTransporte { get; set; }

        public long IdServicioCorporativo { get; set; }

        public string Nombre { get; set; }

        public string Tag { get; set; }

        public string NombreConductor { get; set; }

        public string TelefonoConductor { get; set; }

        public double? Latitud { get; set; }

        public double? Longitud { get; set; }

        public double DestinoLatitud { get; set; }

        public double DestinoLongitud { get; set; }

        public string DestinoDireccion { get; set; }
    }
}
