/*
 * Lists the user's payment methods through a view model and lets the user add one PayPal account
 * or a card scanned with the PayPal card scanner. The page reloads the list whenever the view
 * model raises a "Completed" property change. When the page is opened as a selector, tapping a
 * method stores it and closes the modal. OnDisappearing then publishes the stored method through
 * MessagingCenter under "MetodoSelected".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Plugin.Multilingual;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MetodosPagoPage : ContentPage
	{
		private MetodosPagoViewModel _vm;
		private bool SelectorMode;

		public MetodosPagoPage(bool selectorMode = false)
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			_vm = new MetodosPagoViewModel();
			// Any "Completed" notification triggers a fresh Buscar, so additions made below show
			// up in the list.
			_vm.PropertyChanged += VmOnPropertyChanged;
			BindingContext = _vm;
            SelectorMode = selectorMode;
        }

		private async void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Completed")
			{
				await _vm.Buscar();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (SelectorMode)
			{
				// This is sent on every disappearance in selector mode, so closing without a tap
				// delivers null.
				MessagingCenter.Send<MetodosPagoPage, MetodoPago>(this, "MetodoSelected", SelectedMetodo);
			}
		}

		private MetodoPago SelectedMetodo = null;
		
		private async void GradientButton_OnClicked(object sender, EventArgs e)
		{
			var resourceManager = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
			var culture = CrossMultilingual.Current.CurrentCultureInfo;

			// The prompt and card option are localized, but the PayPal option is a fixed literal,
			// which is why it is compared directly below.
			var opcion = await DisplayActionSheet(resourceManager.GetString("AgregarMetPago", culture), null, resourceManager.GetString("Cancelar", culture), resourceManager.GetString("TarjetaCredito", culture), "PayPal");
			
			if (opcion == "PayPal")
			{
				if (_vm.HasPayPal)
				{
					await this.DisplayAlert("Info", resourceManager.GetString("SoloPuedesTenerUnaCuentaPaypal", culture), "OK");
					return;
				} 
				
				var futurePaymentResult = await CrossPayPalManager.Current.RequestFuturePayments();
				if (futurePaymentResult.Status == PayPalStatus.Error)
					await this.DisplayAlert("Error", futurePaymentResult.ErrorMessage, "Ok");
				else if (futurePaymentResult.Status == PayPalStatus.Successful)
				{
					// Only the authorization code from the response is passed on; a result that is
					// neither Error nor Successful does nothing.
					_vm.NuevoPaypal(futurePaymentResult.ServerResponse.Response.Code);
				}
			}
			
			if (opcion == resourceManager.GetString("TarjetaCredito", culture))
			{
				// With three methods of IdTipo 64 already listed, the count is 3, so the alert
				// shows and the scan never starts.
				if (_vm.MetodosPago.Count(x => x.IdTipo == 64) >= 3)
				{
					await Application.Current.MainPage.DisplayAlert("Error", resourceManager.GetString("MaximoTarjetas", culture), "Ok");
					return;
				}
				
				Settings.ShowTarjeta = true;

				var tarjetaResult = await CrossPayPalManager.Current.ScanCard(CardIOLogo.None);
				if (tarjetaResult.Status == PayPalStatus.Successful)
				{
					var tarjeta = new Tarjeta()
					{
						CardNumber = tarjetaResult.Card.CardNumber,
						Csc = tarjetaResult.Card.Cvv,
						ExpiresMonth = tarjetaResult.Card.ExpiryMonth,
						ExpireYear = tarjetaResult.Card.ExpiryYear,
						PaymentType = (int)tarjetaResult.Card.CardType
					};
					
					_vm.NuevaTarjeta(tarjeta);
				}
			}
		}

		private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var metodo = e.Item as MetodoPago;
			if (metodo != null)
			{
				if (SelectorMode)
				{
					SelectedMetodo = metodo;
					// Popping raises OnDisappearing, which sends SelectedMetodo, so it must be
					// assigned before this call.
					Navigation.PopModalAsync();
				}
			}
		}
	}
}
