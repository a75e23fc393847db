/*
 * Lets the user search for an address in Mexico with a place-autocomplete search bar and turns the
 * chosen suggestion into a Ubicacion. Typing hides the results and sets the view model's loading
 * flag. When predictions arrive, each description is split into a first segment and the rest, and
 * the list is shown. Picking a row fetches the place's coordinates, fills Ubicacion and raises
 * RegistroCompletado. Subscribers then read Ubicacion.
 */
using BraleDex.Entities;
using BraleDex.ViewModel;
using BraleDex.Views.PlacesSearchBar;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusquedaDireccionPage : ContentPage
    {
        /// <summary>
        /// Set only after a selection whose place lookup returns non-null, so subscribers should
        /// read it when RegistroCompletado fires.
        /// </summary>
        public Ubicacion Ubicacion { get; set; }
        public event EventHandler RegistroCompletado;
        BusquedaDireccionViewModel _viewModel;

        public BusquedaDireccionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            search_bar.ApiKey = Settings.GooglePlacesApiKey;
            search_bar.Type = PlaceType.All;
            // Substring match on the culture name: "es-MX" gives Spanish, "fr-CA" gives French,
            // anything else English.
            search_bar.Language = Settings.Culture.Contains("es") ? GoogleAPILanguage.Spanish : Settings.Culture.Contains("fr") ? GoogleAPILanguage.French : GoogleAPILanguage.English;
            search_bar.Components = new Components("country:mx");
            search_bar.PlacesRetrieved += Search_Bar_PlacesRetrieved;
            search_bar.TextChanged += Search_Bar_TextChanged;
            search_bar.MinimumSearchText = 4;
            results_list.ItemSelected += Results_List_ItemSelected;

            _viewModel = new BusquedaDireccionViewModel();
            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            search_bar.Focus();
        }

        void Search_Bar_PlacesRetrieved(object sender, AutoCompleteResult result)
        {
            if (result.AutoCompletePlaces != null && result.AutoCompletePlaces.Count > 0)
            {
                foreach (AutoCompletePrediction autoCompletePrediction in result.AutoCompletePlaces)
                {
                    // Example: "Calle 1, Centro, CDMX" splits into "Calle 1", " Centro" and "
                    // CDMX", giving Description "Calle 1" and Reference " Centro,  CDMX", because
                    // each segment keeps its leading space. A description with no comma leaves
                    // Reference empty.
                    string[] arrAddLabels = autoCompletePrediction.Description.Split(',');

                    if (arrAddLabels.Length > 0)
                    {
                        // Cleared first because the loop below appends to it, which would
                        // otherwise add to the value the API returned.
                        autoCompletePrediction.Reference = string.Empty;

                        for (int i = 0; i < arrAddLabels.Length; i++)
                        {
                            if (i == 0)
                            {
                                autoCompletePrediction.Description = arrAddLabels[i];
                            }
                            else
                            {
                                // The last segment gets no trailing separator.
                                if (i == arrAddLabels.Length - 1)
                                {
                                    autoCompletePrediction.Reference += arrAddLabels[i];
                                }
                                else
                                {
                                    autoCompletePrediction.Reference += arrAddLabels[i] + ", ";
                                }
                            }
                        }
                    }

                }
            }

            // Assigned even when null or empty, which clears old rows; the list was hidden by
            // TextChanged and is shown again only when there are results.
            results_list.ItemsSource = result.AutoCompletePlaces;
            _viewModel.IsLoading = false;
            if (result.AutoCompletePlaces != null && result.AutoCompletePlaces.Count > 0)
            {
                results_list.IsVisible = true;
            }
        }

        private void Search_Bar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Non-empty text waits for PlacesRetrieved, so the spinner runs and the list hides;
            // cleared text shows the list again with its previous items.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                results_list.IsVisible = false;
                _viewModel.IsLoading = true;
            }
            else
            {
                results_list.IsVisible = true;
                _viewModel.IsLoading = false;
            }
        }

        async void Results_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem below raises this event again with null, and this guard ends
            // that call.
            if (e.SelectedItem == null)
                return;

            AutoCompletePrediction result = (AutoCompletePrediction)e.SelectedItem;
            // Deselecting lets the same row be tapped again.
            results_list.SelectedItem = null;

            var place = await Places.GetPlace(result.Place_ID, Settings.GooglePlacesApiKey, null);

            if (place != null)
            {
                Ubicacion = new Ubicacion();
                // Rejoins the split parts, for example "Calle 1" + ", " + " Centro,  CDMX".
                Ubicacion.Direccion = result.Description + ", " + result.Reference;
                // A missing coordinate becomes 0.
                Ubicacion.Latitud = place.Latitude.GetValueOrDefault();
                Ubicacion.Longitud = place.Longitude.GetValueOrDefault();

                OnRegistroCompletado();
            }
        }

        protected virtual void OnRegistroCompletado()
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // it null.
            EventHandler handler = RegistroCompletado;
            if (handler != null)
            {
#pragma warning disable IDE1005 // El delegado se puede simplificar mediante la invocación
                handler(this, EventArgs.Empty);
#pragma warning restore IDE1005 // El delegado se puede simplificar mediante la invocación
            }
        }
    }
}
