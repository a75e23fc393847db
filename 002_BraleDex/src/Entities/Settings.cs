namespace BraleDex.Entities
{
    using Plugin.Multilingual;
    using Plugin.Settings;
    using Plugin.Settings.Abstractions;
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// The app's stored settings, each kept under its own property name. Server addresses
    /// derive from one base address: the BRALEDEX_SERVER environment variable, or else this
    /// machine's server stand-in.
    /// </summary>
    public static class Settings
    {
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Always ends with '/'.
        /// </summary>
        private static string ServerUri
        {
            get
            {
                var uri = Environment.GetEnvironmentVariable("BRALEDEX_SERVER");
                if (string.IsNullOrWhiteSpace(uri))
                    uri = "http://localhost:5080/";
                return uri.EndsWith("/") ? uri : uri + "/";
            }
        }

        #region Servidores
        public static string VellaroApiUri => ServerUri + "api/";

        public static string VellaroTokenUri => ServerUri + "token";

        /// <summary>
        /// The SignalR client adds "signalr" to this address.
        /// </summary>
        public static string SignalrUri => ServerUri;

        public static string OpenPayApi => ServerUri + "openpay/v1/";

        public static string OpenPayId => "merchant-dev";

        public static string OpenPayPublicKey => "pk_dev";

        public static string GooglePlacesApiKey => "places-dev";

        public static string StorageConnection => "UseDevelopmentStorage=true";

        public static string StorageContainer => "braledex";

        public static string ApiUri
        {
            get => AppSettings.GetValueOrDefault(nameof(ApiUri), VellaroApiUri);
            set => AppSettings.AddOrUpdateValue(nameof(ApiUri), value);
        }

        public static string TokenUri
        {
            get => AppSettings.GetValueOrDefault(nameof(TokenUri), VellaroTokenUri);
            set => AppSettings.AddOrUpdateValue(nameof(TokenUri), value);
        }
        #endregion

        #region Sesión
        public static string Token
        {
            get => AppSettings.GetValueOrDefault(nameof(Token), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Token), value);
        }

        public static string User
        {
            get => AppSettings.GetValueOrDefault(nameof(User), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(User), value);
        }

        public static string Password
        {
            get => AppSettings.GetValueOrDefault(nameof(Password), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static bool Registrado
        {
            get => AppSettings.GetValueOrDefault(nameof(Registrado), false);
            set => AppSettings.AddOrUpdateValue(nameof(Registrado), value);
        }

        public static bool Confirmado
        {
            get => AppSettings.GetValueOrDefault(nameof(Confirmado), false);
            set => AppSettings.AddOrUpdateValue(nameof(Confirmado), value);
        }

        public static DateTime FechaExpiracionToken
        {
            get => AppSettings.GetValueOrDefault(nameof(FechaExpiracionToken), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(FechaExpiracionToken), value);
        }

        public static string TipoPersona
        {
            get => AppSettings.GetValueOrDefault(nameof(TipoPersona), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(TipoPersona), value);
        }

        public static string IdEmpresa
        {
            get => AppSettings.GetValueOrDefault(nameof(IdEmpresa), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(IdEmpresa), value);
        }

        public static int IdCliente
        {
            get => AppSettings.GetValueOrDefault(nameof(IdCliente), 0);
            set => AppSettings.AddOrUpdateValue(nameof(IdCliente), value);
        }
        #endregion

        #region Dispositivo
        public static string Platform => Device.RuntimePlatform;

        public static string RegistrationId
        {
            get => AppSettings.GetValueOrDefault(nameof(RegistrationId), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(RegistrationId), value);
        }

        /// <summary>
        /// A new Guid on the first read, then the same value for the life of the install.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                var id = AppSettings.GetValueOrDefault(nameof(DeviceId), string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                    AppSettings.AddOrUpdateValue(nameof(DeviceId), id);
                }
                return id;
            }
        }

        /// <summary>
        /// The two-letter language of the current culture, such as "es".
        /// </summary>
        public static string Culture => CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName;
        #endregion

        #region Funciones
        /// <summary>
        /// Nothing in the app writes it; a value other than 0 shows the QR reader in the menu.
        /// </summary>
        public static long IdEstacion => AppSettings.GetValueOrDefault(nameof(IdEstacion), 0L);

        /// <summary>
        /// The count of unread notifications shown on the badge.
        /// </summary>
        public static int Notificaciones
        {
            get => AppSettings.GetValueOrDefault(nameof(Notificaciones), 0);
            set => AppSettings.AddOrUpdateValue(nameof(Notificaciones), value);
        }

        /// <summary>
        /// Page and parameters (JSON) of the push notification the app was opened from.
        /// </summary>
        public static string NotificationPageToOpen
        {
            get => AppSettings.GetValueOrDefault(nameof(NotificationPageToOpen), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(NotificationPageToOpen), value);
        }

        public static string NotificationParameters
        {
            get => AppSettings.GetValueOrDefault(nameof(NotificationParameters), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(NotificationParameters), value);
        }

        /// <summary>
        /// Whether the user has a payment method.
        /// </summary>
        public static bool MetodoPago
        {
            get => AppSettings.GetValueOrDefault(nameof(MetodoPago), false);
            set => AppSettings.AddOrUpdateValue(nameof(MetodoPago), value);
        }

        public static bool Paypal
        {
            get => AppSettings.GetValueOrDefault(nameof(Paypal), false);
            set => AppSettings.AddOrUpdateValue(nameof(Paypal), value);
        }

        public static bool ShowTarjeta
        {
            get => AppSettings.GetValueOrDefault(nameof(ShowTarjeta), false);
            set => AppSettings.AddOrUpdateValue(nameof(ShowTarjeta), value);
        }

        /// <summary>
        /// -1 until the user picks card (0) or PayPal (1).
        /// </summary>
        public static int TypePayment
        {
            get => AppSettings.GetValueOrDefault(nameof(TypePayment), -1);
            set => AppSettings.AddOrUpdateValue(nameof(TypePayment), value);
        }

        /// <summary>
        /// Null until a card is chosen.
        /// </summary>
        public static string NomPaymentCard => AppSettings.GetValueOrDefault(nameof(NomPaymentCard), (string)null);

        public static string IconPaymentCard => AppSettings.GetValueOrDefault(nameof(IconPaymentCard), (string)null);
        #endregion
    }
}
