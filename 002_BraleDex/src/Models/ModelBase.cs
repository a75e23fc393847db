/*
 * Wraps the app's REST calls: each instance targets one controller under Settings.ApiUri and turns
 * GET, POST, PUT and DELETE into a RootObject<T>, reporting HTTP and network failures inside it
 * rather than throwing. Each call builds its own HttpClient with the Settings.Token bearer header
 * and the culture's two-letter code as Accept-Language. It then builds a query string from the
 * parameter dictionary and deserializes the JSON body into RootObject<T>. Failures set Error and a
 * localized message from the AppResources strings, looked up with the culture captured in the
 * constructor. The verbs differ in how they treat an empty success body and whether they switch to
 * the English error text.
 */
using Newtonsoft.Json;
using BraleDex.Entities;
using BraleDex.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class ModelBase<T>
    {
        #region Recurso de traducciones
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Captured once in the constructor and used for the Accept-Language header, for resource
        /// lookups, and for the Spanish check in GetAsync.
        /// </summary>
        private readonly CultureInfo _cultureInfo;
        #endregion
        public string ApiControllerName { get; }
        /// <summary>
        /// Caps the bytes HttpClient buffers from a response, 256000 by default; a larger body
        /// makes the request throw, and the catch turns that into an error result.
        /// </summary>
        public long MaxResponseContentBufferSize { get; }
        public ModelBase(string apiControllerName, long maxResponseContentBufferSize = 256000)
        {
            ApiControllerName = apiControllerName;
            MaxResponseContentBufferSize = maxResponseContentBufferSize;
            _resourceManager = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            _cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
        }

        public async Task<RootObject<T>> GetAsync(Dictionary<string, object> parameters)
        {
            var res = new RootObject<T>();

            // A new HttpClient per call, released with its response when the call ends.
            using HttpClient client = new HttpClient
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));
            try
            {
                // Only values are escaped, so keys must already be URL safe; Convert.ToString of a
                // bool gives True or False, and numbers take a decimal point in any culture.
                var queryString = string.Join("&", parameters.Select(kvp => $"{kvp.Key}={Uri.EscapeDataString(Convert.ToString(kvp.Value, CultureInfo.InvariantCulture))}"));

                // The controller name is appended directly to Settings.ApiUri, so the URI must end
                // in a separator; for example, idRuta 3 gives ApiUri + HorariosApi?idRuta=3, while
                // an empty dictionary gives no query string at all.
                var uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                // ConfigureAwait(false) lets the rest of the method run off the caller's context,
                // so code after this point must not touch UI state.
                using var response = await client.GetAsync(uri).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // Dates in the response are converted to the device's local time.
                    var jsonSettings = new JsonSerializerSettings
                    {
                        DateTimeZoneHandling = DateTimeZoneHandling.Local
                    };
                    var body = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<RootObject<T>>(body, jsonSettings);
                    // A null result from an empty or literal null body falls through to the
                    // GenericError result below, the same as a non-success status.
                    if (result != null)
                    {
                        res = result;

                        // For any culture other than Spanish, the English description replaces the
                        // Spanish one, both on success and on errors the server reports.
                        if (_cultureInfo.TwoLetterISOLanguageName != "es")
                        {
                            res.ErrorDescription = res.ErrorDescriptionEn;
                        }

                        return res;
                    }
                }

                res.Error = true;
                res.ErrorDescription = _resourceManager.GetString("GenericError", _cultureInfo);

            }
            catch (Exception ex)
            {
                res.Error = true;
                // Connection and name-resolution failures are found by searching the full
                // exception text, inner exceptions included, and map to the localized
                // ConnectFailure string; any other exception, such as a timeout or a JSON parse
                // error, returns its raw Message.
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        public async Task<RootObject<T>> PostAsync(object data, Dictionary<string, object> parameters = null)
        {
            var res = new RootObject<T>();

            using HttpClient client = new HttpClient
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));
            // A null data is sent as the JSON literal null, which is how the callers that pass
            // only query values use this method.
            var json = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });

            try
            {
                // parameters may be null here, unlike in GetAsync and DeleteAsync, where a null
                // dictionary throws inside the try and becomes an error result.
                var queryString = parameters == null ? string.Empty : string.Join("&", parameters.Select(kvp => $"{kvp.Key}={Uri.EscapeDataString(Convert.ToString(kvp.Value, CultureInfo.InvariantCulture))}"));

                var uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // Unlike GetAsync there is no language switch; an empty body keeps the
                    // result without error.
                    res = JsonConvert.DeserializeObject<RootObject<T>>(body) ?? res;
                }
                else
                {
                    res.Error = true;
                    // Any non-success status maps to the GuardadoError text without reading the
                    // server's body.
                    res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        public async Task<RootObject<T>> PutAsync(object data, Dictionary<string, object> parameters = null)
        {
            var res = new RootObject<T>();
            using HttpClient client = new HttpClient
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));
            // Unlike PostAsync, this serializes data with default settings, so dates keep the
            // serializer's default time-zone handling.
            var json = JsonConvert.SerializeObject(data);

            try
            {
                var queryString = parameters == null ? string.Empty : string.Join("&", parameters.Select(kvp => $"{kvp.Key}={Uri.EscapeDataString(Convert.ToString(kvp.Value, CultureInfo.InvariantCulture))}"));

                var uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var response = await client.PutAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // As in PostAsync, an empty success body keeps the result without error.
                    res = JsonConvert.DeserializeObject<RootObject<T>>(body) ?? res;
                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }

        public async Task<RootObject<T>> DeleteAsync(Dictionary<string, object> parameters)
        {
            var res = new RootObject<T>();

            using HttpClient client = new HttpClient
            {
                MaxResponseContentBufferSize = MaxResponseContentBufferSize
            };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(_cultureInfo.TwoLetterISOLanguageName));

            try
            {
                // DELETE sends no body, so every argument travels in the query string.
                var queryString = string.Join("&", parameters.Select(kvp => $"{kvp.Key}={Uri.EscapeDataString(Convert.ToString(kvp.Value, CultureInfo.InvariantCulture))}"));

                var uri = string.IsNullOrWhiteSpace(queryString) ? new Uri(Settings.ApiUri + ApiControllerName) : new Uri(Settings.ApiUri + ApiControllerName + "?" + queryString);
                using var response = await client.DeleteAsync(uri).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<RootObject<T>>(body);
                    // An empty success body is an error here, while PostAsync and PutAsync would
                    // return a plain result; this method also skips the English text switch.
                    if (result != null)
                    {
                        res = result;
                        return result;
                    }
                }

                res.Error = true;
                res.ErrorDescription = _resourceManager.GetString("GuardadoError", _cultureInfo);
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    _resourceManager.GetString("ConnectFailure", _cultureInfo) : ex.Message;
            }

            return res;
        }
    }
}
