namespace BraleDex.Entities
{
    using System;

    /// <summary>
    /// The signed-in user's profile; Foto carries a new photo to save, FotoUri the stored one.
    /// </summary>
    public class ProfileUser
    {
        public string Nombres { get; set; }

        public string ApellidoPaterno { get; set; }

        public string ApellidoMaterno { get; set; }

        public DateTime FechaNacimiento { get; set; }

        public string Correo { get; set; }

        public string TelefonoMovil { get; set; }

        public string Direccion { get; set; }

        public byte[] Foto { get; set; }

        public string FotoUri { get; set; }

        /// <summary>
        /// Names and surnames joined by spaces, such as "Ana López Díaz".
        /// </summary>
        public string NombreCompleto => $"{Nombres} {ApellidoPaterno} {ApellidoMaterno}".Trim();
    }
}
