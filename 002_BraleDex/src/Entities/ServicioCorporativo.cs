namespace BraleDex.Entities
{
    using System;

    /// <summary>
    /// A transport service hired by a company, valid from FechaInicio to FechaFin.
    /// </summary>
    public class ServicioCorporativo
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime FechaFin { get; set; }

        public string InicioString { get; set; }

        public string FinString { get; set; }

        public decimal Monto { get; set; }
    }
}
