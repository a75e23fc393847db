namespace BraleDex.Entities
{
    using System;

    /// <summary>
    /// The data of a new account, sent whole to the sign-up API.
    /// </summary>
    public class SignUpUser
    {
        public string Nombres { get; set; }

        public string ApellidoPaterno { get; set; }

        public string ApellidoMaterno { get; set; }

        public DateTime? FechaNacimiento { get; set; }

        public string Correo { get; set; }

        public string TelefonoMovil { get; set; }

        public string Direccion { get; set; }

        public byte[] Foto { get; set; }

        public string Password { get; set; }

        public int IdCliente { get; set; }

        public string Culture { get; set; }
    }
}
