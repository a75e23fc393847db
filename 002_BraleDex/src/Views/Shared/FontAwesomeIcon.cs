using Xamarin.Forms;

namespace BraleDex.Views.Shared
{
    /// <summary>
    /// Label that draws its text with the FontAwesome font, so a glyph from Icon shows as an icon.
    /// </summary>
    public class FontAwesomeIcon : Label
    {
        public FontAwesomeIcon()
        {
            FontFamily = "FontAwesome";
        }
    }
}
