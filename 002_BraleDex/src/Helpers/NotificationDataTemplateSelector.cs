/*
 * Chooses a list row template for each Notificacion item.
 */
namespace BraleDex.Helpers
{
    using BraleDex.Entities;
    using Xamarin.Forms;

    public class NotificationDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EventoTemplate { get; set; }

        public DataTemplate NotificacionTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var notificacion = (Notificacion)item;

            // A positive Id gets EventoTemplate; a zero or negative Id gets NotificacionTemplate.
            // The cast throws if an item is not a Notificacion.
            return (notificacion.Id > 0 ? EventoTemplate : NotificacionTemplate);
        }
    }
}
