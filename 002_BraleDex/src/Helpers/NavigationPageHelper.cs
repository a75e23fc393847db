/*
 * Wraps a page in a navigation page with white title text on a dark red bar and a white page
 * background. Pages created through Create therefore share one bar style.
 */
namespace BraleDex.Helpers
{
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    class NavigationPageHelper
    {
        public static Xamarin.Forms.NavigationPage Create(Page page)
        {
            var navigationPage = new Xamarin.Forms.NavigationPage(page)
            {
    
                BarTextColor = Color.White,
                BarBackgroundColor = Color.FromHex("#660000")
            };

            navigationPage.BackgroundColor = Color.White;

            return navigationPage;
        } 
    }
}
