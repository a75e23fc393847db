/*
 * Builds each query URL by concatenating onto Settings.ApiUri and fetches it through
 * GetStringAsync, which uses one HttpClient shared by every call. Autocomplete replies are
 * deserialised whole into AutoCompleteResult, while details replies are read only for
 * result.geometry.location. Both public methods return null whenever GetStringAsync does.
 * LanguageCode turns the language enum into the two-letter code each URL carries.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BraleDex.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Calls the places service behind the app's API address: "places/autocomplete" for
    /// suggestions and "places/details" for a place's coordinates. A failed call gives null.
    /// </summary>
    public static class Places
    {
        static readonly HttpClient Client = new HttpClient();

        public static async Task<AutoCompleteResult> GetPlaces(string input, string apiKey, GoogleAPILanguage language, Components components)
        {
            // Only input and placeId are escaped; for example, input "New York" with Spanish gives
            // input=New%20York&key=<apiKey>&language=es.
            var url = Settings.ApiUri + "places/autocomplete?input=" + Uri.EscapeDataString(input) + "&key=" + apiKey
                      + "&language=" + LanguageCode(language);
            if (components != null)
            {
                // components.Value is appended as it stands, without escaping.
                url += "&components=" + components.Value;
            }
            var body = await GetStringAsync(url);
            return body == null ? null : JsonConvert.DeserializeObject<AutoCompleteResult>(body);
        }

        public static async Task<Place> GetPlace(string placeId, string apiKey, GoogleAPILanguage? language = null)
        {
            var url = Settings.ApiUri + "places/details?placeid=" + Uri.EscapeDataString(placeId) + "&key=" + apiKey;
            if (language != null)
            {
                url += "&language=" + LanguageCode(language.Value);
            }
            var body = await GetStringAsync(url);
            if (body == null)
            {
                return null;
            }
            // The null-conditional chain gives null when result, geometry or location is missing,
            // so such a reply yields a null Place. A missing lat or lng alone gives a Place with
            // that coordinate null, and a body that is not JSON makes JObject.Parse throw.
            var location = JObject.Parse(body)["result"]?["geometry"]?["location"];
            return location == null ? null : new Place
            {
                Latitude = (double?)location["lat"],
                Longitude = (double?)location["lng"]
            };
        }

        static async Task<string> GetStringAsync(string url)
        {
            try
            {
                var response = await Client.GetAsync(url);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        static string LanguageCode(GoogleAPILanguage language)
        {
            switch (language)
            {
                case GoogleAPILanguage.Spanish:
                    return "es";
                case GoogleAPILanguage.French:
                    return "fr";
                default:
                    // Any language not listed above, English included, falls back to "en".
                    return "en";
            }
        }
    }
}
