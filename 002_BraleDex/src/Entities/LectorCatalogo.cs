/*
 * A catalogue entry with an id and a Spanish and an English name. Nombre returns NombreEn unless
 * the app language is "es", while its setter only stores the Spanish value.
 */
using Plugin.Multilingual;

namespace BraleDex.Entities
{
    public class LectorCatalogo
    {
        private string _nombre;
        public long Id { get; set; }
        public string Nombre
        {
            get => CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es"
                    ? NombreEn
                    : _nombre;
            set => _nombre = value;
        }
        public string NombreEn { get; set; }
    }
}
