/*
 * One departure time slot that the user can pick. Setting Selected notifies both itself and
 * BackgroundHora, so a bound button switches between the "boton_hora" and "boton_hora2"
 * backgrounds. The other properties do not notify.
 */
using BraleDex.Annotations;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BraleDex.Entities
{
    public class HorarioRuta : INotifyPropertyChanged
    {
        public long IdRutaDia { get; set; }
        public long IdEstacionDiaInicio { get; set; }
        public long IdEstacionDiaDestino { get; set; }
        public DateTime HoraInicio { get; set; }
        public DateTime HoraLlegada { get; set; }
        public int Asientos { get; set; }
        bool _selected;
        public bool Selected
        {
            get => _selected;
            set 
            {
                _selected = value;
                OnPropertyChanged("Selected");
                OnPropertyChanged("BackgroundHora");
            } 
        }

        /// <summary>
        /// The start time is shown without a designator, and MeridianoText supplies it in
        /// uppercase. The arrival text carries the designator inline instead.
        /// </summary>
        public string HoraInicioText => HoraInicio.ToString("hh:mm");
        public string HoraLlegadaText => HoraLlegada.ToString("hh:mm tt");
        public string MeridianoText => HoraInicio.ToString("tt").ToUpper();
        public string BackgroundHora => Selected ? "boton_hora" : "boton_hora2";

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
