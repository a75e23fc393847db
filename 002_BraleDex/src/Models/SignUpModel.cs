/*
 * Registers a new user by posting the SignUpUser as JSON to the SingnUpApi endpoint with its own
 * HttpClient instead of ModelBase. It returns the server's RootObject<int> on success. Otherwise
 * it returns one with Error set and a message chosen for the current app culture.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BraleDex.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using System.Resources;
using System.Reflection;
using BraleDex.Helpers;

namespace BraleDex.Models
{
    public class SignUpModel
    {
        public async Task<RootObject<int>> PostAsync(SignUpUser user)
        {
            RootObject<int> res = new RootObject<int>();
            using HttpClient client = new HttpClient();

            // A response body above 256000 bytes makes the call fail and lands in the catch below.
            client.MaxResponseContentBufferSize = 256000;

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(user);

            ResourceManager resourceManager = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            System.Globalization.CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;
            try
            {
                string uri = $"{Settings.ApiUri}SingnUpApi";

                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                using var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    string body = await response.Content.ReadAsStringAsync();

                    res = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<int>>(body);

                    // The server sends both Spanish and English texts; any culture other than
                    // Spanish gets the English one.
                    if (ci.TwoLetterISOLanguageName != "es")
                    {
                        res.ErrorDescription = res.ErrorDescriptionEn;
                    }

                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = resourceManager.GetString("SignUpError", ci);
                }
            }
            catch (Exception ex)
            {
                res.Error = true;
                // Connection and DNS failures, detected by these words in the exception text, get
                // the localized ConnectFailure message; other exceptions show their own message.
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ? resourceManager.GetString("ConnectFailure", ci) : ex.Message;
            }

            return res;
        }
    }
}
