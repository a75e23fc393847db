/*
 * Base view model that ties the busy state to input: setting IsLoading always sets IsEnabled to
 * its opposite. Views bind controls to IsEnabled, while view models only toggle IsLoading.
 */
using GalaSoft.MvvmLight;

namespace BraleDex.ViewModel
{
    public class VellaroViewModelBase : ViewModelBase
    {
        bool _isLoading = false;
        bool _isEnabled;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                // IsEnabled raises its own change notification before IsLoading raises its
                // notification.
                IsEnabled = !value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public VellaroViewModelBase()
        {
            // Setting this explicitly runs the setter, so IsEnabled starts as true instead of its
            // default of false.
            IsLoading = false;
        }

    }
}
