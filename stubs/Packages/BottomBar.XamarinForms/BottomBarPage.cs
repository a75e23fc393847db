// Stand-in for the ThriveGmbH.BottomNavigationBar.XF package (BottomBar.XamarinForms, not served
// here): a TabbedPage whose tabs sit in a bottom bar.
using Xamarin.Forms;

namespace BottomBar.XamarinForms
{
    public class BottomBarPage : TabbedPage
    {
        /// <summary>
        /// True keeps every tab's title shown instead of only the selected one's.
        /// </summary>
        public bool FixedMode { get; set; }
    }
}
