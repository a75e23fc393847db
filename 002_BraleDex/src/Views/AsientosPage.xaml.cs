/*
 * Books a seat request by binding to an AsientosViewModel built from three route ids, letting the
 * user pick characteristics and showing the chosen payment method. A tap on tapNecesidades marks
 * the items already held in the view model's CaracteristicaSelection and pushes a
 * SelectMultipleBasePage. When that page disappears, its picks are written back and
 * TextoNecesidades is refreshed. The payment choice is kept in Settings.TypePayment and shown by
 * highlighting GridTarjeta or GridPaypal. Choices go out through the MessagingCenter message
 * "gotoCard" and come back through "MetodoSelected".
 */
using Newtonsoft.Json;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Helpers.Dialogs;
using BraleDex.Resources;
using BraleDex.ViewModel;
using BraleDex.Views.Common;
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AsientosPage : ContentPage
	{
		/// <summary>
		/// Shared by the selection round trip and the payment-method callback; it stays null when
		/// the parameterless constructor is used.
		/// </summary>
		AsientosViewModel _vm;
		/// <summary>
		/// Kept in a field so MultiPage_Disappearing can read the selection of the most recently
		/// pushed page.
		/// </summary>
		SelectMultipleBasePage<Caracteristica> multiPage;

		public AsientosPage (long idRutaDia, long idRutaPuntoDiaInicio, long idRutaPuntoDiaDestino)
		{
			InitializeComponent ();
			// The view model is created and bound before the tap is wired, so the tap handler
			// finds _vm already set.
			_vm = new AsientosViewModel (idRutaDia, idRutaPuntoDiaInicio, idRutaPuntoDiaDestino);
			this.BindingContext = _vm;

			tapNecesidades.GestureRecognizers.Add (new TapGestureRecognizer (async (view) => {
				ChangeCaracteristicaSelection();
			}));
		}

        /// <summary>
        /// Hides the navigation bar, restores the stored payment choice and opens
        /// AsientosNecesidadCompletePage on tap, without creating a view model.
        /// </summary>
        public AsientosPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            ToolbarItem toolbarItem = new ToolbarItem { Text = "Atrás"};

            toolbarItem.Command = new Command(async () =>
            {
                await Navigation.PopModalAsync();

            });
            ToolbarItems.Add(toolbarItem);
            // Any stored value other than None and Card is shown as Paypal.
            if (Settings.TypePayment != (int)PaymentType.None)
            {
                if (Settings.TypePayment == (int)PaymentType.Card)
                {
                    SetSelectedPayment(GridTarjeta, (int)PaymentType.Card);
                }
                else
                {
                    SetSelectedPayment(GridPaypal, (int)PaymentType.Paypal);
                }
            }
            else
            {
                CleanSelectedPayment();
            } 
            
            // The card name and icon are shown only when a name was stored; IconPaymentCard must
            // then be an absolute URI, or the Uri constructor throws. The icon is cached for one
            // day (TimeSpan(1,0,0,0)).
            if(Settings.NomPaymentCard != null)
            {
                ((Label)GridTarjeta.FindByName("NamePayment")).Text = Settings.NomPaymentCard;
                ((Xamarin.Forms.Image)GridTarjeta.FindByName("IconPayment")).Source = new UriImageSource 
                { 
                    CachingEnabled = true,
                    CacheValidity = new TimeSpan(1,0,0,0),
                    Uri  = new Uri(Settings.IconPaymentCard)

                };
            }
            
            TapGestureRecognizer tapGestureRecognizerNecesidades = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            tapGestureRecognizerNecesidades.Tapped += async delegate
            {
                await Navigation.PushModalAsync(new AsientosNecesidadCompletePage());
            };
            tapNecesidades.GestureRecognizers.Add(tapGestureRecognizerNecesidades);
            // Joins the profile's Descripcion values, so two items "A" and "B" show as "A, B".
            var descripciones = from caracteristica in Profile.Caracteristicas select caracteristica.Descripcion;
            TextoNecesidades.Text = string.Join(", ", descripciones.ToArray());
        }

		private void CambiarMetodoTapGestureRecognizer_OnTapped (object sender, EventArgs e)
		{
			// Subscribes before the push so the reply is caught; the handler removes itself on the
			// first message, and a null method leaves _vm.Metodo unchanged.
			MessagingCenter.Subscribe<MetodosPagoPage, MetodoPago> (this, "MetodoSelected", (page, metodo) => {
				MessagingCenter.Unsubscribe<MetodosPagoPage, MetodoPago> (this, "MetodoSelected");

				if (metodo != null)
				{
				_vm.Metodo = metodo;
				}
			});

			Navigation.PushModalAsync(new MetodosPagoPage(true));
		}

		private async void ChangeCaracteristicaSelection()
		{
			var selection = _vm.CaracteristicaSelection;
			var caracteristicas = selection.Caracteristica.Caracteristicas;

			// Every item is reset and then re-marked. Single and Multiple modes mark each item
			// whose id is in CaracteristicasSeleccionadas. Range modes mark only the initial or
			// the final endpoint, as RangeInicial picks.
			foreach (var caracteristica in caracteristicas)
			{
				caracteristica.IsSelected = false;

				if (selection.Mode == SelectionCardMode.Single || selection.Mode == SelectionCardMode.Multiple)
				{
					if (selection.CaracteristicasSeleccionadas.Any(x => x.IdCaracteristica == caracteristica.IdCaracteristica))
					{
						caracteristica.IsSelected = true;
					}
				}
				else
				{
					if (selection.RangeInicial)
					{
						if (selection.CaracteristicaInicial.IdCaracteristica == caracteristica.IdCaracteristica)
						{
							caracteristica.IsSelected = true;
						}
					}
					else
					{
						if (selection.CaracteristicaFinal.IdCaracteristica == caracteristica.IdCaracteristica)
						{
							caracteristica.IsSelected = true;
						}
					}
				}
			}

			// Multiple picks are allowed only in Multiple mode; Single and range modes open as
			// single pick.
			multiPage = new SelectMultipleBasePage<Caracteristica>(caracteristicas, selection.Mode == SelectionCardMode.Multiple, selection.Caracteristica.Nombre);
			multiPage.Disappearing += MultiPage_Disappearing;

			await Navigation.PushModalAsync(multiPage);
		}

		private void MultiPage_Disappearing(object sender, EventArgs e)
		{
			// A null result counts as an empty list, so in range modes the endpoint becomes null
			// and is then replaced below.
			var selection = multiPage.GetSelection() ?? new List<Caracteristica>();

			var caracteristicaSelection = _vm.CaracteristicaSelection;

			if (caracteristicaSelection.Mode == SelectionCardMode.Single || caracteristicaSelection.Mode == SelectionCardMode.Multiple)
			{
				caracteristicaSelection.CaracteristicasSeleccionadas = selection;
			}
			else
			{
				if (caracteristicaSelection.RangeInicial)
				{
					caracteristicaSelection.CaracteristicaInicial = selection.FirstOrDefault();
				}
				else
				{
					caracteristicaSelection.CaracteristicaFinal = selection.FirstOrDefault();
				}	
			}

			// Null fields are filled so that Update and the Any check below never see null.
			caracteristicaSelection.CaracteristicasSeleccionadas = caracteristicaSelection.CaracteristicasSeleccionadas ?? new List<Caracteristica>();
			caracteristicaSelection.CaracteristicaInicial = caracteristicaSelection.CaracteristicaInicial ?? new Caracteristica();
			caracteristicaSelection.CaracteristicaFinal = caracteristicaSelection.CaracteristicaFinal ?? new Caracteristica();

			caracteristicaSelection.Update();

			if (caracteristicaSelection.CaracteristicasSeleccionadas.Any())
			{
				// Shows Nombre values, while the parameterless constructor shows Descripcion.
				TextoNecesidades.Text = String.Join(", ", caracteristicaSelection.CaracteristicasSeleccionadas.Select(x => x.Nombre));
			}
			else
			{
				// With nothing selected, the label falls back to a localized prompt from
				// AppResources in the current culture.
				var resourceManager = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
				CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
				TextoNecesidades.Text = resourceManager.GetString("SiRequieresSeleccionaNecesidad", ci);
			}
        }

        void OnPaymentCardClicked()
        {
            // Broadcasts the payment type as an int under "gotoCard"; the sender is this page.
            MessagingCenter.Send<object, int>(this, "gotoCard", (int)PaymentType.Card);
        }

        void OnPaymentPaypalClicked()
        {
            MessagingCenter.Send<object, int>(this, "gotoCard", (int)PaymentType.Paypal);
        }

        /// <summary>
        /// Clears both borders and then highlights the given view. A card choice is stored only
        /// when a card name exists; Paypal is always stored.
        /// </summary>
        private void SetSelectedPayment(Xamarin.Forms.PancakeView.PancakeView pancakeView ,int type)
        {
            CleanSelectedPayment();
            pancakeView.BorderColor = Color.FromHex("#813351");

            if (type == (int)PaymentType.Card)
            {
                BottomButtonBackground.SourceSelec = "btn_siguiente.png";

                if (Settings.NomPaymentCard != null)
                {
                    Settings.TypePayment = (int)PaymentType.Card;
                }

            }
            else
            {
                BottomButtonBackground.SourceSelec = "btn_siguiente.png";
                Settings.TypePayment = (int)PaymentType.Paypal;

            }
        }

        private void CleanSelectedPayment()
        {
            GridTarjeta.BorderColor = Color.Transparent;
            GridPaypal.BorderColor = Color.Transparent;
            BottomButtonBackground.SourceSelec = "btn_siguiente.png";
        }

        private void DatosFacturacionTapped(object sender, EventArgs e)
        {
        }
	}
}
