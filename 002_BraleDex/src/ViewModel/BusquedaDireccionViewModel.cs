/*
 * Empty view model that only inherits the loading and enabled state.
 */
namespace BraleDex.ViewModel
{
    public class BusquedaDireccionViewModel : VellaroViewModelBase
    {
        public BusquedaDireccionViewModel()
        {
        }
    }
}
