using System.Collections.Generic;
using Newtonsoft.Json;

namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Answer of the autocomplete service: the predictions for the typed text.
    /// </summary>
    public class AutoCompleteResult
    {
        [JsonProperty("predictions")]
        public List<AutoCompletePrediction> AutoCompletePlaces { get; set; }
    }
}
