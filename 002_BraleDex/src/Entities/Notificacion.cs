namespace BraleDex.Entities
{
    /// <summary>
    /// One notification in full; Imagen is the address of its picture.
    /// </summary>
    public class Notificacion
    {
        public long Id { get; set; }

        public string Titulo { get; set; }

        public string Descripcion { get; set; }

        public string FechaString { get; set; }

        public string Imagen { get; set; }
    }
}
