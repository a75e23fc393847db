using Newtonsoft.Json;

namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// One suggested address; Place_ID is what Places.GetPlace takes to find its coordinates.
    /// </summary>
    public class AutoCompletePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("place_id")]
        public string Place_ID { get; set; }
    }
}
