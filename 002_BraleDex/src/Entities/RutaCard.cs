namespace BraleDex.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// A route found between two points; Path is the route line as an encoded polyline.
    /// </summary>
    public class RutaCard
    {
        public long IdRuta { get; set; }

        public RutaCardPunto Origen { get; set; }

        public RutaCardPunto Destino { get; set; }

        public List<RutaCardPunto> Paradas { get; set; }

        public string Path { get; set; }

        public int TiempoMinutos { get; set; }

        public decimal Precio { get; set; }
    }
}
