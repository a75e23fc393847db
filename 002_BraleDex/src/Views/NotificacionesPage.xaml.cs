/*
 * Shows a list of notifications bound to a view model that the page creates, and calls Buscar each
 * time the page appears. When the view model reports a new Notificaciones value, the list's
 * refresh indicator is switched off. Tapping an item opens a detail page modally for that item's
 * Id.
 */
using GalaSoft.MvvmLight;
using BraleDex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;
using System.ComponentModel;
using BraleDex.Views.Shared;
namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionesPage : ContentPage
    {
        NotificacionesViewModel _vm;
        public NotificacionesPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new NotificacionesViewModel();
            _vm.PropertyChanged+= VmOnPropertyChanged;
            this.BindingContext = _vm;


        }
        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is matched as a plain string, so renaming the view-model property would
            // leave the refresh indicator running.
            if(e.PropertyName == "Notificaciones")
            {
                ListViewNotificaciones.IsRefreshing = false;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.Buscar();
        }
        private async void ListViewNotificaciones_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = (ListView)sender;
            var selectedItem = listView.SelectedItem;
            var post = (Entities.Notificaciones)selectedItem;
            var articleView = new NotificacionPage(new NotificacionViewModel(post.Id));
            // A detail page already on the navigation or modal stack blocks a second one, so a
            // quick double tap opens only one page.
            if (!Navigation.NavigationStack.Any(x => x.GetType() == typeof(NotificacionPage)) &&
                   !Navigation.ModalStack.Any(x => x.GetType() == typeof(NotificacionPage)))
                await Navigation.PushModalAsync(articleView);
        }
    }
}
