/*
 * Code-behind for a menu group header view that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Navigation.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainMenuGroupHeaderTemplate : ContentView
	{
		public MainMenuGroupHeaderTemplate ()
		{
			InitializeComponent ();
		}
	}
}
