/*
 * Records the user's choice for one Caracteristica. The choice is either a list of selected
 * options or a start and an end option, with Mode and RangeInicial describing the card state. No
 * setter notifies; callers change properties and then call Update.
 */
using BraleDex.Views.Common;
using System.Collections.Generic;
using System.ComponentModel;

namespace BraleDex.Entities
{
    public class CaracteristicaSelection : INotifyPropertyChanged
    {
        public Caracteristica Caracteristica { get; set; }

        public SelectionCardMode Mode { get; set; }

        public bool RangeInicial { get; set; }

        public List<Caracteristica> CaracteristicasSeleccionadas { get; set; }

        public Caracteristica CaracteristicaInicial { get; set; }

        public Caracteristica CaracteristicaFinal { get; set; }

        public void Update()
        {
            // "Update" is not a property name; listeners receive it as a general signal to re-read
            // the whole object.
            OnPropertyChanged("Update");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
