/*
 * Code-behind for a ContentView whose markup comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BrandBlock : ContentView
	{
		public BrandBlock()
		{
			// Creates the XAML-defined content for this view.
			InitializeComponent();
		}
	}
}
