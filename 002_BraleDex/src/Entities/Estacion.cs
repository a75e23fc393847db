/*
 * A route stop with its location, its order along the route, boarding and alighting flags, and a
 * photo. Only the two selection flags raise notifications. Each of them also announces IconImage,
 * so a pin bound to it swaps its image when the stop becomes the chosen start or end. The other
 * setters raise nothing.
 */
namespace BraleDex.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class Estacion : INotifyPropertyChanged
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public string Direccion { get; set; }

        /// <summary>
        /// Coordinates here are decimal, unlike the double values in Coordinate.
        /// </summary>
        public decimal Latitud { get; set; }

        public decimal Longitud { get; set; }

        public long IdRuta { get; set; }

        public long Orden { get; set; }

        public decimal Distancia { get; set; }

        public bool Activo { get; set; }

        public bool Sube { get; set; }

        public bool Baja { get; set; }

        public string Foto { get; set; }

        private bool _seleccionadoInicio;
        public bool SeleccionadoInicio
        {
            get => _seleccionadoInicio;
            set
            {
                _seleccionadoInicio = value;
                OnPropertyChanged("SeleccionadoInicio");
                // IconImage reads both flags, so it must be re-read whenever either of them
                // changes.
                OnPropertyChanged("IconImage");
            }
        }

        private bool _seleccionadoFin;
        public bool SeleccionadoFin
        {
            get => _seleccionadoFin;
            set
            {
                _seleccionadoFin = value;
                OnPropertyChanged("SeleccionadoFin");
                OnPropertyChanged("IconImage");
            }
        }

        /// <summary>
        /// The start flag is checked first, so a stop marked as both start and end shows the start
        /// image. With neither flag set, it shows the plain station image.
        /// </summary>
        public string IconImage
        {
            get
            {
                if (SeleccionadoInicio)
                {
                    return "estacion_seleccionada_inicial.png";
                }
                else if (SeleccionadoFin)
                {
                    return "estacion_seleccionada_final.png";
                }
                else
                {
                    return "estacion.png";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
