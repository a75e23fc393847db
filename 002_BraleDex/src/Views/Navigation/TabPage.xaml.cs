/*
 * Bottom-tab container with fixed tabs and a dark red bar text colour. It passes the profile tab's
 * logout event out through its own CerrarSesion. When the profile tab asks to go home, it pops the
 * navigation stack to its root and then selects the home tab.
 */
using System;
using System.Threading.Tasks;
using BottomBar.XamarinForms;
using Newtonsoft.Json;
using BraleDex.Entities;
using BraleDex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Navigation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabPage : BottomBarPage
    {
	    public event EventHandler CerrarSesion;

	    public TabPage()
	    {
	        NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            BarTextColor = Color.FromHex("#660000");
            
            FixedMode = true;
	        // These handlers are attached after InitializeComponent because that call creates
	        // TabPefil from the XAML.
	        TabPefil.CerrarSesion += TabPefilOnCerrarSesion;
	        TabPefil.GoHome += TabPefilOnGoHome;
        }

	    private void TabPefilOnGoHome(object o, EventArgs eventArgs)
	    {
	        GoHome();
	    }

	    private async void GoHome()
	    {
            // Pops pushed pages first, so the home tab shows its root page.
            await Navigation.PopToRootAsync();
            SelectedItem = TbHome;
        }

	    private void PageOnGoHome(object o, EventArgs eventArgs)
	    {
            GoHome();
	    }

	    private void TabPefilOnCerrarSesion(object sender, EventArgs eventArgs)
	    {
	        OnCerrarSesion();
	    }

	    protected virtual void OnCerrarSesion()
	    {
	        CerrarSesion?.Invoke(this, EventArgs.Empty);
	    }

	    /// <summary>
	    /// An awaitable form of GoHome, for callers that must wait until the tab switch is
	    /// finished.
	    /// </summary>
	    public async Task AbrirHome()
	    {
            await Navigation.PopToRootAsync();
	        SelectedItem = TbHome;
	    }

	    private async void OpenFromNotification()
	    {
	        // Stored parameters are read only when a page name from a notification is saved.
	        if (!string.IsNullOrWhiteSpace(Entities.Settings.NotificationPageToOpen))
	        {
                var parameters =
	                JsonConvert.DeserializeObject<NotificationParameters>(Entities.Settings.NotificationParameters);
	        }
	    }
	}
}
