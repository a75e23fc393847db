using Newtonsoft.Json;
using BraleDex.Converter;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Resources;
using BraleDex.Services;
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

namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AsientosPage : ContentPage
	{
		AsientosViewModel _vm;
		SelectMultipleBasePage<Caracteristica> multiPage;

		/// <summary>
		/// Code-behind for the seat booking screen; the view model is the binding context and holds
		/// the payment method and the needs selection this page edits.
		/// </summary>
		public AsientosPage (long idRutaDia, long idRutaPuntoDiaInicio, long idRutaPuntoDiaDestino)
		{
			InitializeComponent ();
			_vm = new AsientosViewModel (idRutaDia, idRutaPuntoDiaInicio, idRutaPuntoDiaDestino);
			this.BindingContext = _vm;

			tapNecesidades.GestureRecognizers.Add (new TapGestureRecognizer (async (view) => {
				ChangeCaracteristicaSelection();
			}));
		}

		private void CambiarMetodoTapGestureRecognizer_OnTapped (object sender, EventArgs e)
		{
			// The handler unsubscribes itself on the first message, so each tap listens for
			// exactly one chosen method; a null method leaves the current one unchanged.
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

			// Every item is first reset, then marked again from the stored selection, so the
			// picker opens showing only what is currently chosen.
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
					// In range mode only one end is edited per visit: RangeInicial decides whether
					// the start or the end item is marked and later written back.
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

			multiPage = new SelectMultipleBasePage<Caracteristica>(caracteristicas, selection.Mode == SelectionCardMode.Multiple, selection.Caracteristica.Nombre);
			multiPage.Disappearing += MultiPage_Disappearing;

			await Navigation.PushModalAsync(multiPage);
		}

		private void MultiPage_Disappearing(object sender, EventArgs e)
		{
			// A null result from the picker is treated as an empty selection, so closing it
			// without choosing clears the needs in single and multiple modes.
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

			// Null fields are replaced with empty objects before Update, so any selection state
			// reaching Update or the text below is never null.
			caracteristicaSelection.CaracteristicasSeleccionadas = caracteristicaSelection.CaracteristicasSeleccionadas ?? new List<Caracteristica>();
			caracteristicaSelection.CaracteristicaInicial = caracteristicaSelection.CaracteristicaInicial ?? new Caracteristica();
			caracteristicaSelection.CaracteristicaFinal = caracteristicaSelection.CaracteristicaFinal ?? new Caracteristica();

			caracteristicaSelection.Update();

			// With no needs chosen, the text falls back to the translated hint in the current app
			// culture.
			if (caracteristicaSelection.CaracteristicasSeleccionadas.Any())
			{
				TextoNecesidades.Text = String.Join(", ", caracteristicaSelection.CaracteristicasSeleccionadas.Select(x => x.Nombre));
			}
			else
			{
				var resourceManager = new System.Resources.ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
				CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
				TextoNecesidades.Text = resourceManager.GetString("SiRequieresSeleccionaNecesidad", ci);
			}
        }
	}
}
