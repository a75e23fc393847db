/*
 * Signs a user in by posting a form-encoded password grant to Settings.TokenUri, and signs them
 * out by posting to LogOutApi, storing or clearing the session in Settings. The constructor loads
 * the localized resource strings and captures the current culture once, and both methods use them
 * for error messages. AutenticarUsuarioAsync writes the token, its expiry and account details into
 * Settings. ModelBase reads Settings.Token for its bearer header, so calls made before a
 * successful sign-in carry whatever token Settings already holds. LogOutAsync sends that token and
 * then clears the stored credentials.
 */
using BraleDex.Entities;
using BraleDex.Helpers;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class LoginModel
    {
        #region Recursos de traducción
        /// <summary>
        /// Lookups use the culture captured at construction, so a language change after the model
        /// is built does not reach its messages.
        /// </summary>
        private readonly ResourceManager _resourceManager;
        private readonly CultureInfo _cultureInfo;
        #endregion

        public LoginModel()
        {
            _resourceManager = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            _cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
        }

        /// <summary>
        /// Obtiene un TOKEN para que un usuario pueda acceder al sistema
        /// </summary>
        /// <param name="usuario">Cuenta con la que accederá el usuario</param>
        /// <param name="contrasena">Contraseña con la que accederá el usuario</param>
        /// <returns>Respuesta que indica si ocurrió un error al iniciar sesión</returns>
        public async Task<RootObject<int>> AutenticarUsuarioAsync(string usuario, string contrasena)
        {
            // Credentials are stored before the request, so they stay in Settings even when
            // sign-in fails; on success they are written again below.
            Settings.User = usuario;
            Settings.Password = contrasena;

            var res = new RootObject<int>();

            using HttpClient client = new HttpClient();
            // The 10-second timeout makes a slow token endpoint end in an exception, which the
            // catch block turns into an error result.
            client.Timeout = TimeSpan.FromSeconds(10);
            // Only username and password are escaped, and null credentials are sent as empty
            // values; the platform, device and culture values are inserted as they are, so they
            // must not contain & or =.
            string param = $"username={Uri.EscapeDataString(usuario ?? string.Empty)}&password={Uri.EscapeDataString(contrasena ?? string.Empty)}&grant_type=password&" +
                    $"platform={Settings.Platform}&registrationId={Settings.RegistrationId}&deviceId={Settings.DeviceId}&" +
                    $"model={Plugin.DeviceInfo.CrossDeviceInfo.Current.Model}&version={Plugin.DeviceInfo.CrossDeviceInfo.Current.Version}&" +
                    $"culture={Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName}&appType=Cliente";
            try
            {
                var content = new StringContent(param, Encoding.UTF8, "application/x-www-form-urlencoded");

                var uri = new Uri(Settings.TokenUri);
                using var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    TokenResult token = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResult>(body);

                    // A success status with an empty body gives a null token, which leaves
                    // Settings as it was yet still returns a result with Error false.
                    if (token != null)
                    {
                        Settings.Token = token.AccessToken;
                        Settings.User = usuario;
                        Settings.Password = contrasena;
                        Settings.FechaExpiracionToken = token.Expires;
                        Settings.TipoPersona = token.TipoPersona;
                        Settings.IdEmpresa = token.IdEmpresa;
                    }
                }
                else
                {
                    res.Error = true;
                    // Every non-success status, for example 400 or 401, is reported with the same
                    // localized LoginError text.
                    res.ErrorDescription = _resourceManager.GetString("LoginError", _cultureInfo);
                }
            }
            catch (Exception ex)
            {
                // The message is ConnectFailure when the full exception text names a connection or
                // name-resolution failure; otherwise it is the raw exception message.
                var resourceManager = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                var cultureInfo = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
                res.Error = true;
                res.ErrorDescription = (ex.ToString().Contains("ConnectFailure") || ex.ToString().Contains("NameResolutionFailure")) ?
                    resourceManager.GetString("ConnectFailure", cultureInfo) : ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Cierra la sesión del usuario en el dispositivo actual
        /// </summary>
        /// <returns>Respuesta del servidor al cierre de sesión</returns>
        public async Task<RootObject<bool>> LogOutAsync()
        {
            var res = new RootObject<bool>();
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
            try
            {
                // The device id goes into the query string unescaped, so it must stay URL safe.
                var uri = Settings.ApiUri + "LogOutApi" + "?deviceId=" + Settings.DeviceId;

                using var response = await client.PostAsync(uri, null);

                if (response.IsSuccessStatusCode)
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // An empty body keeps the result without error.
                    res = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<bool>>(body) ?? res;

                    // For any language other than Spanish, the English text from the response
                    // replaces ErrorDescription, which may leave it null when the server sent
                    // none.
                    if (_cultureInfo.TwoLetterISOLanguageName != "es")
                    {
                        res.ErrorDescription = res.ErrorDescriptionEn;
                    }
                }
                else
                {
                    res.Error = true;
                    res.ErrorDescription = _resourceManager.GetString("SignUpError", _cultureInfo);
                }

                // Stored credentials and token are cleared whenever a response arrives, successful
                // or not; only an exception before this point leaves them in place.
                Settings.User = string.Empty;
                Settings.Password = string.Empty;
                Settings.Token = string.Empty;
                Settings.Confirmado = false;
                // Every sign-out that reaches this point leaves Registrado true and Confirmado
                // false.
                Settings.Registrado = true;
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
