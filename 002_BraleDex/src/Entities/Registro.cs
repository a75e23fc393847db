namespace BraleDex.Entities
{
    /// <summary>
    /// The answer to a visitor's access registration; the app reads none of its fields.
    /// </summary>
    public class Registro
    {
    }
}
