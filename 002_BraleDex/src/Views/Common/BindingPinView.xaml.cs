/*
 * Code-behind for another StackLayout defined only by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BindingPinView : StackLayout
	{
		public BindingPinView()
		{
			// Loads the XAML-declared content into this layout.
			InitializeComponent();
		}
	}
}
