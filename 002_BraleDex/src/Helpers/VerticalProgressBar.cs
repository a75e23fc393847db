/*
 * A ProgressBar subclass that adds no behaviour, giving a distinct type.
 */
using Xamarin.Forms;

namespace BraleDex.Helpers
{
    public class VerticalProgressBar : ProgressBar
    {
        public VerticalProgressBar()
        {

        }
    }
}
