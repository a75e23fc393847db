namespace BraleDex.Entities
{
    /// <summary>
    /// An address with its position.
    /// </summary>
    public class Ubicacion
    {
        public string Direccion { get; set; }

        public double Latitud { get; set; }

        public double Longitud { get; set; }
    }
}
