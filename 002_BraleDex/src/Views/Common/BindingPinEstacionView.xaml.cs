/*
 * Code-behind for a StackLayout whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BindingPinEstacionView : StackLayout
	{
		public BindingPinEstacionView()
		{
			// Builds the children declared in the XAML.
			InitializeComponent();
		}
	}
}
