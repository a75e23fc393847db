namespace BraleDex.Entities
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// The body of the token endpoint's answer. TipoPersona and IdEmpresa are extra token
    /// properties, which the server may send as text.
    /// </summary>
    public class TokenResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(".expires")]
        public DateTime Expires { get; set; }

        public string TipoPersona { get; set; }

        public string IdEmpresa { get; set; }
    }
}
