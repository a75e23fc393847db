using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Label kept as the declaring type of two of MainLabelNavigation's bindable properties.
    /// </summary>
    public class RoundedLabel : Label
    {
    }
}
