using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Image whose picture is swapped by file name through SourceSelec, e.g. the bottom button's
    /// background once a payment method is selected.
    /// </summary>
    public class ImageSelec : Image
    {
        public string SourceSelec
        {
            get { return (Source as FileImageSource)?.File; }
            set { Source = value; }
        }
    }
}
