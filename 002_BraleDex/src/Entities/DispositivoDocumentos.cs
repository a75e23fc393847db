/*
 * Links a document at a URL to a device id, with a numeric type id.
 */
namespace BraleDex.Entities
{
    public class DispositivoDocumentos
    {
        public long IdDispositivoDocumento { get; set; }
        public long IdDispositivo { get; set; }
        public string Url { get; set; }
        public int IdTipo { get; set; }
    }
}
