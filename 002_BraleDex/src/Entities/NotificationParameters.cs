namespace BraleDex.Entities
{
    /// <summary>
    /// The parameters a push notification gives for the page it opens.
    /// </summary>
    public class NotificationParameters
    {
    }
}
