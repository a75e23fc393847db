using Xamarin.Forms;

namespace BraleDex.Views.Shared
{
    /// <summary>
    /// Label cut after MaxLines lines (the bindable Label.MaxLines) and ended with an ellipsis
    /// by the Android renderer.
    /// </summary>
    public class MultipleLineLabel : Label
    {
    }
}
