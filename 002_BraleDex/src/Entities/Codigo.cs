/*
 * Pairs a hash code with the date and time it expires.
 */
namespace BraleDex.Entities
{
    using System;

    public class Codigo
    {
        public string Hash { get; set; }

        public DateTime FechaExpira { get; set; }
    }
}
