using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.ViewModels;
using BraleDex.Views.Common;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;


namespace BraleDex.Views
{
    public partial class ViajesPage : ContentPage
    {
        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);

            this.SetValue(iOSPage.UseSafeAreaProperty, true);

            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            this.Wrapper = new Grid();
            Grid.SetRow(this.Wrapper, 1);
            this.Wrapper.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            this.Wrapper.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            this.Wrapper.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var fondo = new Image
            {
                Margin = new Thickness(0, -50, 0, 0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "main_button.png",
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(fondo, 0);
            Grid.SetRowSpan(fondo, 2);
            this.Wrapper.Children.Add(fondo);

            var navegacion = new MainLabelNavigation { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(navegacion, 0);
            Grid.SetRowSpan(navegacion, 2);
            navegacion.SetValue(MainLabelNavigation.IsMapProperty, false);
            navegacion.SetValue(MainLabelNavigation.IsModalProperty, true);
            navegacion.SetValue(MainLabelNavigation.IsVisibleMenuProperty, false);
            navegacion.LabelText = Traducir("Viajes");
            navegacion.VerticalOptions = LayoutOptions.Start;
            this.Wrapper.Children.Add(navegacion);

            var pestanas = new Grid();
            Grid.SetRow(pestanas, 2);
            pestanas.SetDynamicResource(VisualElement.BackgroundColorProperty, "WizardBackgroundColor");
            pestanas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pestanas.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            pestanas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            pestanas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            pestanas.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

            this.ViajesLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(this.ViajesLayout, 1);
            this.ViajesLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traducir("ProximosViajes"),
                TextColor = (Color)Application.Current.Resources["WizardCompleteColor"]
            };
            this.ViajesLayout.Children.Add(this.ViajesLabel);
            pestanas.Children.Add(this.ViajesLayout);

            this.FinalizadosLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(this.FinalizadosLayout, 2);
            this.FinalizadosLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traducir("ViajesPasados"),
                TextColor = (Color)Application.Current.Resources["WizardInclompleteColor"]
            };
            this.FinalizadosLayout.Children.Add(this.FinalizadosLabel);
            pestanas.Children.Add(this.FinalizadosLayout);
            this.Wrapper.Children.Add(pestanas);

            this.ListaViajes = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(this.ListaViajes, 1);
            var listViewViajes = new ListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadViajeTemplate)
            };
            listViewViajes.SetBinding(ListView.IsRefreshingProperty, "IsLoading", BindingMode.OneWay);
            listViewViajes.ItemTapped += ListView_OnItemTapped;
            listViewViajes.SetBinding(ListView.ItemsSourceProperty, "Viajes");
            listViewViajes.SetBinding(ListView.RefreshCommandProperty, "BuscarCommand");
            this.ListaViajes.Children.Add(listViewViajes);
            this.LabelListViajes = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traducir("SinViajesProgramados"),
                TextColor = (Color)Application.Current.Resources["BaseTextColor"],
                VerticalTextAlignment = TextAlignment.Center
            };
            this.ListaViajes.Children.Add(this.LabelListViajes);
            this.Wrapper.Children.Add(this.ListaViajes);

            this.ListFinalizados = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(this.ListFinalizados, 1);
            this.ListViewEspera = new ListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadFinalizadoTemplate)
            };
            this.ListViewEspera.SetBinding(ListView.IsRefreshingProperty, "IsLoading");
            this.ListViewEspera.ItemTapped += ListViewEspera_OnItemTapped;
            this.ListViewEspera.SetBinding(ListView.ItemsSourceProperty, "Finalizados");
            this.ListViewEspera.SetBinding(ListView.RefreshCommandProperty, "BuscarFinalizadosCommand");
            this.ListFinalizados.Children.Add(this.ListViewEspera);
            this.LabelListViajesPasados = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traducir("NoExistenViajesPasados"),
                TextColor = (Color)Application.Current.Resources["BaseTextColor"],
                VerticalTextAlignment = TextAlignment.Center
            };
            this.ListFinalizados.Children.Add(this.LabelListViajesPasados);
            this.Wrapper.Children.Add(this.ListFinalizados);

            mainGrid.Children.Add(this.Wrapper);

            var cargando = new CustomActivityIndicator
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(cargando, 0);
            Grid.SetRowSpan(cargando, 2);
            cargando.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            mainGrid.Children.Add(cargando);

            Registrar(nameScope, "Wrapper", this.Wrapper);
            Registrar(nameScope, "ViajesLayout", this.ViajesLayout);
            Registrar(nameScope, "ViajesLabel", this.ViajesLabel);
            Registrar(nameScope, "FinalizadosLayout", this.FinalizadosLayout);
            Registrar(nameScope, "FinalizadosLabel", this.FinalizadosLabel);
            Registrar(nameScope, "ListaViajes", this.ListaViajes);
            Registrar(nameScope, "LabelListViajes", this.LabelListViajes);
            Registrar(nameScope, "ListFinalizados", this.ListFinalizados);
            Registrar(nameScope, "ListViewEspera", this.ListViewEspera);
            Registrar(nameScope, "LabelListViajesPasados", this.LabelListViajesPasados);

            this.Content = mainGrid;
        }

        private static void Registrar(INameScope nameScope, string nombre, Element elemento)
        {
            nameScope.RegisterName(nombre, elemento);
            // Keeps any StyleId already set, so only unnamed elements take their registered name;
            // platform code that reads StyleId then sees the same name as the scope.
            if (elemento.StyleId == null)
                elemento.StyleId = nombre;
        }

        private static string Traducir(string clave)
        {
            // Passes a null service provider, so translation must not depend on XAML context.
            return (string)((IMarkupExtension)new TranslateExtension { Text = clave }).ProvideValue(null);
        }
    }
}
