/*
 * A selectable feature option that can nest child options in Caracteristicas and can carry a
 * price.
 */
namespace BraleDex.Entities
{
    using System.Collections.Generic;

    public class Caracteristica
    {
        public int IdCaracteristica { get; set; }

        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public int? Orden { get; set; }

        public bool? Rango { get; set; }

        public bool? SeleccionMultiple { get; set; }

        public List<Caracteristica> Caracteristicas { get; set; }

        public decimal Precio { get; set; }

        /// <summary>
        /// A zero price shows just the name. Otherwise the price is appended as currency with two
        /// decimals in the current culture.
        /// </summary>
        public string Texto => 
            Precio == 0 ? Nombre : string.Format("{0} ({1:C2})", Nombre, Precio);

        public bool IsSelected { get; set; }
    }
}
