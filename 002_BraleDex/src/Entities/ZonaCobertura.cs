namespace BraleDex.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// The area where trips may start (Origen) or end (Destino), as a list of rings.
    /// </summary>
    public class ZonaCobertura
    {
        public bool Origen { get; set; }

        public bool Destino { get; set; }

        public List<List<Coordinate>> Coordinates { get; set; }
    }
}
