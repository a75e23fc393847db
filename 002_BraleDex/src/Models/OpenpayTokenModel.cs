/*
 * Exchanges card details for a payment token by posting them as JSON to Settings.OpenPayApi +
 * Settings.OpenPayId + /tokens. The request uses HTTP Basic authentication, with the public key as
 * the user name and an empty password. OpenPayCard and OpenPayAddress mirror the snake_case
 * request fields, and OpenPayData holds the reply, whose Error flag depends only on whether
 * description is set. HTTP errors and exceptions during the request are reported through
 * description instead of being thrown.
 */
using Newtonsoft.Json;
using BraleDex.Entities;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class OpenpayTokenModel
    {
        public async Task<OpenPayData> GetToken(Tarjeta tarjeta)
        {
            var res = new OpenPayData();
            HttpClient client = new HttpClient
            {
                MaxResponseContentBufferSize = 256000
            };
            var openPayCard = new OpenPayCard
            {
                card_number = tarjeta.CardNumber,
                expiration_month = tarjeta.ExpiresMonth.ToString().PadLeft(2, '0'),
                expiration_year = tarjeta.ExpireYear.ToString().Substring(2, 2),
                cvv2 = tarjeta.Csc,
                holder_name = $"{tarjeta.FirstName} {tarjeta.LastName}".Trim()
            };
            var authInfo = Settings.OpenPayPublicKey + ":";
            // Basic credentials are the Base64 of the key followed by a colon, so the key is the
            // user name and the password is empty.
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authInfo);

            var json = JsonConvert.SerializeObject(openPayCard, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });

            try
            {
                var uri = Settings.OpenPayApi + Settings.OpenPayId + "/tokens";
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // A success body that deserializes to null makes the method return null rather
                    // than an OpenPayData.
                    res = JsonConvert.DeserializeObject<OpenPayData>(body);
                }
                else
                {
                    // The error body is not read, so http_code and error_code stay 0 and only this
                    // fixed description marks the failure.
                    res.description = "Error al enviar la información";
                }
            }
            catch (Exception ex)
            {
                res.description = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    "No se encontró una conexion a internet disponible." : ex.Message;
            }

            return res;
        }
    }

    public class OpenPayCard
    {
        /// <summary>
        /// Json.NET writes these names as they are, so they must match the request fields exactly;
        /// address, creation_date and brand stay null when GetToken builds the card and are still
        /// serialized as nulls.
        /// </summary>
        public string holder_name { get; set; }
        public string card_number { get; set; }
        public string expiration_year { get; set; }
        public string expiration_month { get; set; }
        public string cvv2 { get; set; }
        public OpenPayAddress address { get; set; }
        public object creation_date { get; set; }
        public string brand { get; set; }
    }

    public class OpenPayAddress
    {
        public string line1 { get; set; }
        public string line2 { get; set; }
        public string line3 { get; set; }
        public string postal_code { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country_code { get; set; }
    }

    public class OpenPayData
    {
        public string id { get; set; }
        public OpenPayCard card { get; set; }
        public string category { get; set; }
        public string description { get; set; }
        public int http_code { get; set; }
        public int error_code { get; set; }

        /// <summary>
        /// Both failure paths in GetToken set description, so this is true after an HTTP error or
        /// an exception.
        /// </summary>
        public bool Error => !string.IsNullOrEmpty(description);
    }
}
