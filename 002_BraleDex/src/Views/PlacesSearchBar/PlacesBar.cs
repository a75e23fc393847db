using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Search bar that, once the text has at least MinimumSearchText characters, asks the places
    /// service for suggestions and raises PlacesRetrieved with them. A failed call raises nothing.
    /// </summary>
    public class PlacesBar : SearchBar
    {
        public string ApiKey { get; set; }
        public PlaceType Type { get; set; }
        public GoogleAPILanguage Language { get; set; }
        public Components Components { get; set; }
        public int MinimumSearchText { get; set; }

        public event EventHandler<AutoCompleteResult> PlacesRetrieved;

        public PlacesBar()
        {
            TextChanged += OnTextChanged;
        }

        async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue.Length < MinimumSearchText)
            {
                return;
            }
            // The answer may already be in when the call returns: the search waits until every
            // TextChanged handler has run, so PlacesRetrieved always comes after them.
            await Task.Yield();
            var result = await Places.GetPlaces(e.NewTextValue, ApiKey, Language, Components);
            if (result != null)
            {
                PlacesRetrieved?.Invoke(this, result);
            }
        }
    }
}
