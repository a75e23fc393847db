namespace BraleDex.Entities
{
    /// <summary>
    /// Which end of a trip a place is.
    /// </summary>
    public enum TipoUbicacion
    {
        Origen,
        Destino
    }
}
