using System.Threading.Tasks;

namespace BraleDex.Helpers
{
    /// <summary>
    /// Shares a text and an image through the platform; Share.cs implements it on Android.
    /// </summary>
    public interface IShare
    {
        Task Show(string title, string message, byte[] image);
    }
}
