/*
 * A state name in Spanish and English. The getter returns NombreEn for any app language other than
 * "es"; otherwise it returns the value set through Nombre.
 */
using Plugin.Multilingual;

namespace BraleDex.Entities
{
    public class Estados
    {
        private string _nombre;
        public string Nombre
        {
            get => 
                CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es"
                    ? NombreEn
                    : _nombre;
            set => _nombre = value;
        }
        public string NombreEn { get; set; }

    }
}
