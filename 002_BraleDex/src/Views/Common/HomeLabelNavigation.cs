using Xamarin.Forms;
using BraleDex.Views.Shared;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Header of the home page: it has no back arrow, and tapping its menu icon sends "Home",
    /// which RootPage answers by opening the side menu.
    /// </summary>
    public class HomeLabelNavigation : ContentView
    {
        public HomeLabelNavigation()
        {
            var menuIcon = new FontAwesomeIcon
            {
                Margin = new Thickness(10, 15, 20, 5),
                FontSize = 22,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = Icon.FAEllipsisV
            };
            menuIcon.SetDynamicResource(Label.TextColorProperty, "InverseTextColor");
            var menu = new StackLayout
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = { menuIcon }
            };
            menu.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => MessagingCenter.Send(this, "Home"))
            });
            Content = menu;
        }
    }
}
