/*
 * Picks the data template for a payment-method list item by its IdTipo: 64 gives
 * TarjetaDataTemplate, while 65 and every other value give PaypalDataTemplate. An item that is not
 * a MetodoPago makes the cast throw.
 */
using BraleDex.Entities;
using Xamarin.Forms;

namespace BraleDex.Helpers
{
	public class MetodoPagoTemplateSelector:DataTemplateSelector
	{
		public DataTemplate TarjetaDataTemplate { get; set; }
		public DataTemplate PaypalDataTemplate { get; set; }
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			var metodoPago = (MetodoPago)item;
			switch (metodoPago.IdTipo)
			{
				case 64:
					return TarjetaDataTemplate;
				case 65:
					return PaypalDataTemplate;			
			}
			return PaypalDataTemplate;
		}
	}
}
