/*
 * Holds a list of transport locations and a Close flag for a page. The constructor calls Buscar,
 * which sets IsLoading and resets Transportes to a new empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraleDex.Entities;
using BraleDex.Models;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class VehiculosServicioViewModel : VellaroViewModelBase
    {
        private List<UbicacionTransporte> transportes;
        private bool _close;
        public INavigation Navigation { get; set; }

        public bool Close
        {
            get => _close;
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }

        public List<UbicacionTransporte> Transportes
        {
            get
            {
                return transportes;
            }
            set
            {
                transportes = value;
                RaisePropertyChanged("Transportes");
            }
        }

        public VehiculosServicioViewModel(INavigation navigation)
        {
            this.Navigation = navigation;
            // Buscar contains no await, so this call runs to completion before the constructor
            // returns.
            this.Buscar();
        }
        public async Task Buscar()
        {
            IsLoading = true;
            Transportes = new List<UbicacionTransporte>();
            ServicioCorporativoModel model = new ServicioCorporativoModel();
        }
    }
}
