using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BraleDex.Entities;
using BraleDex.ViewModel;

namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViajesPage : ContentPage
	{
		private ViajesViewModel _vm;
        public ViajesPage()
		{
			InitializeComponent();

			_vm= new ViajesViewModel();
			_vm.PropertyChanged += VmOnPropertyChanged;
			BindingContext = _vm;

		    // Starts on current trips with the notice shown until the first load reports items.
		    LabelListViajes.IsVisible = true;
		    LabelListViajesPasados.IsVisible = false;

		    ListaViajes.IsVisible = true;
		    ListFinalizados.IsVisible = false;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += delegate {
                // Visibility and colour changes run on the main thread, since they touch views.
                Device.BeginInvokeOnMainThread(async () => {

                    ListaViajes.IsVisible = true;
                    ViajesLabel.TextColor = (Color)Application.Current.Resources["WizardCompleteColor"];
                    ListFinalizados.IsVisible = false;
                    FinalizadosLabel.TextColor = (Color)Application.Current.Resources["WizardInclompleteColor"];
                });
            };

		    ViajesLayout.GestureRecognizers.Add(tapGestureRecognizer);

		    var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += delegate {
                Device.BeginInvokeOnMainThread(async () => {

                    ListaViajes.IsVisible = false;
                    ViajesLabel.TextColor = (Color)Application.Current.Resources["WizardInclompleteColor"];
                    ListFinalizados.IsVisible = true;
                    FinalizadosLabel.TextColor = (Color)Application.Current.Resources["WizardCompleteColor"];
                });
            };

		    FinalizadosLayout.GestureRecognizers.Add(tapGestureRecognizer2);
        }


		private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The empty-list notices follow the view model, so they update whenever either list is
			// replaced, not just on first load.
			if (e.PropertyName == "Viajes")
			{
			    if (_vm.Viajes.Count() == 0)
			    {
			        LabelListViajes.IsVisible = true;
			    }
			    else
			    {
			        LabelListViajes.IsVisible = false;
			    }
			}

		    if (e.PropertyName == "Finalizados")
		    {
                if (_vm.Finalizados.Count() == 0)
                {
                    LabelListViajesPasados.IsVisible = true;
                }
                else
                {
                    LabelListViajesPasados.IsVisible = false;
                }
            }
		}

        /// <summary>
        /// Opens history without listening for close, so finished trips never trigger a reload.
        /// </summary>
        private void ListViewEspera_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var nuevoView = (Viaje)e.Item;
               
           Navigation.PushModalAsync(new HistoricoViajePage(nuevoView.IdRutaCliente));
            
        }


        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Viaje Validar = ((Viaje) e.Item);

            // Subscribed per tap and removed on the first message, so one tap reloads at most
            // once; tapping again before the page closes adds no second handler while this one is
            // live.
            MessagingCenter.Subscribe<HistoricoViajePage, bool>(this, "PageClosed",(page, b) => {
                // Unsubscribing inside the handler keeps later "PageClosed" messages from other
                // history pages from reloading this list.
                MessagingCenter.Unsubscribe<HistoricoViajePage, bool>(this, "PageClosed");

                // The flag tells whether the history page made a change; only then is the list
                // fetched again.
                if (b)
                {
                    _vm.Buscar();
                }
            });

            Navigation.PushModalAsync(new HistoricoViajePage(Validar.IdRutaCliente));



        }
    }
}
