/*
 * Hosts the app's menu and detail pages and checks the saved login when it opens. A placeholder
 * page with a spinner fills both slots until the real menu and home page are built on the main
 * thread. If the saved credentials are rejected, the stored session is wiped and CerrarSesion is
 * raised. A logout from the menu raises the same event. A "Home" message opens the menu pane.
 */
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Views.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Navigation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RootPage : MasterDetailPage
    {
	    public event EventHandler CerrarSesion;

	    public RootPage() : this(false)
        {
	       
        }

	    public RootPage(bool sayWelcome)
	    {
	        InitializeComponent();

	        // Temporary menu page that shows only a spinner until InitializeMasterDetail replaces
	        // both Master and Detail.
	        var master = new ContentPage()
	        {
	            BackgroundColor = Color.White,
	            Title = "onPoint",
	            Content = new CustomActivityIndicator()
	            {
	                IsVisible = true,
	                VerticalOptions = LayoutOptions.FillAndExpand,
	                HorizontalOptions = LayoutOptions.FillAndExpand,
                }
            };
	        NavigationPage.SetHasNavigationBar(master, false);
	        Master = master;

            // The same placeholder page also fills the detail slot for now.
            Detail = NavigationPageHelper.Create(master);

            // Any HomeLabelNavigation sender posting "Home" opens the menu pane by setting
            // IsPresented.
            MessagingCenter.Subscribe<HomeLabelNavigation>(this, "Home", navigation =>
	        {
                IsPresented = true;
            });

            // Not awaited, so the constructor returns before the login check finishes.
            AutenticarUsuario();
	    }

	    protected override async void OnAppearing()
	    {
	        base.OnAppearing();
	        
	    }

	    async void AutenticarUsuario()
	    {
            // The real pages are built before the login request, so the user sees the home page
            // while the check runs.
            await NavigationService.BeginInvokeOnMainThreadAsync(InitializeMasterDetail);
	        var model = new LoginModel();
	        var result = await model.AutenticarUsuarioAsync(Settings.User, Settings.Password);
	        if (result.Error)
	        {
	            // On failure the server session is logged out and every stored credential is reset
	            // before listeners are told.
	            await model.LogOutAsync();
	            Settings.User = "";
	            Settings.Password = "";
	            Settings.Token = "";
	            Settings.Confirmado = false;
	            Settings.Registrado = true;
	            OnCerrarSesion();
            }
	    }

	    async void LaunchSampleInDetail(Page page, bool animated)
	    {
	        Detail = NavigationPageHelper.Create(page);
	    }

	    async void InitializeMasterDetail()
	    {
            var master = new MainMenuPage(new NavigationService(Navigation, LaunchSampleInDetail));
	        // Routes the menu's logout through the same event as a failed login, so one subscriber
	        // handles both.
	        master.CerrarSesion += DetailOnCerrarSesion;
            Master = master;

	        
	        var detail = new PrincipalPage();
	        Detail = NavigationPageHelper.Create(detail);
	    }

	    private void DetailOnCerrarSesion(object sender, EventArgs eventArgs)
	    {
	        OnCerrarSesion();
	    }

	    protected virtual void OnCerrarSesion()
	    {
	        CerrarSesion?.Invoke(this, EventArgs.Empty);
	    }
	}
}
