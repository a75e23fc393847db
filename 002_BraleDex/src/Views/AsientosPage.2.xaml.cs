using BraleDex.Entities;
using BraleDex.Helpers.Dialogs;
using BraleDex.Resources;
using BraleDex.Views.Common;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AsientosPage : ContentPage
    {
        /// <summary>
        /// Builds the payment step: restores the stored payment choice, shows the saved card and
        /// lists the traveller's special-needs options.
        /// </summary>
        public AsientosPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            ToolbarItem toolbarItem = new ToolbarItem { Text = "Atrás"};

            toolbarItem.Command = new Command(async () =>
            {
                await Navigation.PopModalAsync();

            });
            ToolbarItems.Add(toolbarItem);
            // Card counts as selected only when TypePayment equals Card; any other non-None value
            // highlights PayPal.
            if (Settings.TypePayment != (int)PaymentType.None)
            {
                if (Settings.TypePayment == (int)PaymentType.Card)
                {
                    SetSelectedPayment(GridTarjeta, (int)PaymentType.Card);
                }
                else
                {
                    SetSelectedPayment(GridPaypal, (int)PaymentType.Paypal);
                }
            }
            else
            {
                CleanSelectedPayment();
            } 
            
            // The icon URI is built from IconPaymentCard whenever a card name is set, so a missing
            // or malformed icon value throws here in the constructor.
            if(Settings.NomPaymentCard != null)
            {
                ((Label)GridTarjeta.FindByName("NamePayment")).Text = Settings.NomPaymentCard;
                ((Xamarin.Forms.Image)GridTarjeta.FindByName("IconPayment")).Source = new UriImageSource 
                { 
                    CachingEnabled = true,
                    CacheValidity = new TimeSpan(1,0,0,0),
                    Uri  = new Uri(Settings.IconPaymentCard)

                };
            }
            
            TapGestureRecognizer tapGestureRecognizerHour = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            tapGestureRecognizerHour.Tapped += async delegate
            {
                await Navigation.PushModalAsync(new AsientosNecesidadCompletePage());
            };
            tapNecesidades.GestureRecognizers.Add(tapGestureRecognizerHour);
            // Joins the descriptions with ", "; an empty list gives an empty label.
            var provider = from b in Profile.Caracteristicas select b.Descripcion;
            TextoNecesidades.Text = string.Join(", ", provider.ToArray());
        }

        void OnPaymentCardClicked()
        {
            // Subscribers read the int payload: 0 for card, 1 for PayPal.
            MessagingCenter.Send<object, int>(this, "gotoCard", 0);
        }

        void OnPaymentPaypalClicked()
        {
            MessagingCenter.Send<object, int>(this, "gotoCard", 1);
        }

        /// <summary>
        /// Highlights the given tile after clearing both; type 0 means card, anything else PayPal.
        /// </summary>
        private void SetSelectedPayment(Xamarin.Forms.PancakeView.PancakeView pancakeView ,int type)
        {
            CleanSelectedPayment();
            pancakeView.BorderColor = Color.FromHex("#813351");

            if (type == 0)
            {
                BottomButtonBackground.SourceSelec = "btn_siguiente.png";

                // Card is stored as the payment type only when a saved card name exists, so an
                // empty card tile stays highlighted without changing the setting.
                if (Settings.NomPaymentCard != null)
                {
                    Settings.TypePayment = (int)PaymentType.Card;
                }

            }
            else
            {
                BottomButtonBackground.SourceSelec = "btn_siguiente.png";
                Settings.TypePayment = (int)PaymentType.Paypal;

            }
        }

        /// <summary>
        /// Clears both tile borders so at most one stays highlighted.
        /// </summary>
        private void CleanSelectedPayment()
        {
            GridTarjeta.BorderColor = Color.Transparent;
            GridPaypal.BorderColor = Color.Transparent;
            BottomButtonBackground.SourceSelec = "btn_siguiente.png";
        }

        private void DatosFacturacionTapped(object sender, EventArgs e)
        {
        }
    }
}
