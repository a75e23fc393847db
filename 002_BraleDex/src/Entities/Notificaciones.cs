namespace BraleDex.Entities
{
    /// <summary>
    /// An entry of the notification list; a push message also fills PageToOpen and Parameters.
    /// </summary>
    public class Notificaciones
    {
        public long Id { get; set; }

        public string Titulo { get; set; }

        public string Descripcion { get; set; }

        public string FechaString { get; set; }

        public string PageToOpen { get; set; }

        public string Parameters { get; set; }
    }
}
