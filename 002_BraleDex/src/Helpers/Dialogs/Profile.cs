using System.Collections.Generic;
using BraleDex.Entities;

namespace BraleDex.Helpers.Dialogs
{
    /// <summary>
    /// The traveller's saved special needs, shown on the booking screen; empty until something
    /// adds to it.
    /// </summary>
    public static class Profile
    {
        public static List<Caracteristica> Caracteristicas { get; } = new List<Caracteristica>();
    }
}
