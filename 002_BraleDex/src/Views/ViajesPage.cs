/*
 * Shows two lists of trips for one view model, upcoming and past, behind a pair of tab labels, and
 * opens a trip's history page when a row is tapped. The whole tree is built in code by
 * InitializeComponent, which fills the private fields that the constructor and handlers use
 * afterwards, so it has to run first. Both lists sit in the same row of Wrapper, and the tabs only
 * swap which one is visible and recolour the tab labels. The ListViews get their items, refresh
 * state and refresh command by binding to the view model. VmOnPropertyChanged shows or hides the
 * "no trips" label over each list when the view model reports that list changed.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.ViewModel;
using BraleDex.Views.Common;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViajesPage : ContentPage
	{
		private ViajesViewModel _vm;
		private Grid Wrapper;
		private StackLayout ViajesLayout;
		private Label ViajesLabel;
		private StackLayout FinalizadosLayout;
		private Label FinalizadosLabel;
		private Grid ListaViajes;
		private Label LabelListViajes;
		private Grid ListFinalizados;
		private ListView ListViewEspera;
		private Label LabelListViajesPasados;
        public ViajesPage()
		{
			InitializeComponent();

			// The page keeps its own reference to the view model, apart from BindingContext, so
			// handlers can read Viajes and Finalizados and call Buscar directly.
			_vm= new ViajesViewModel();
			_vm.PropertyChanged += VmOnPropertyChanged;
			BindingContext = _vm;

		    // Initial state matches the upcoming tab being selected; the empty labels are then
		    // kept in sync only by VmOnPropertyChanged as the view model raises changes.
		    LabelListViajes.IsVisible = true;
		    LabelListViajesPasados.IsVisible = false;

		    ListaViajes.IsVisible = true;
		    ListFinalizados.IsVisible = false;

            // Each tab tap hides the other list and swaps the two colour resources between the tab
            // labels, so exactly one label carries WizardCompleteColor at a time.
            var viajesTap = new TapGestureRecognizer();
            viajesTap.Tapped += delegate {
                // Work is posted to the main thread because it changes visibility and colours of
                // live views.
                Device.BeginInvokeOnMainThread(async () => {

                    ListaViajes.IsVisible = true;
                    ViajesLabel.TextColor = (Color)Application.Current.Resources["WizardCompleteColor"];
                    ListFinalizados.IsVisible = false;
                    FinalizadosLabel.TextColor = (Color)Application.Current.Resources["WizardInclompleteColor"];
                });
            };

		    ViajesLayout.GestureRecognizers.Add(viajesTap);

		    var finalizadosTap = new TapGestureRecognizer();
            finalizadosTap.Tapped += delegate {
                Device.BeginInvokeOnMainThread(async () => {

                    ListaViajes.IsVisible = false;
                    ViajesLabel.TextColor = (Color)Application.Current.Resources["WizardInclompleteColor"];
                    ListFinalizados.IsVisible = true;
                    FinalizadosLabel.TextColor = (Color)Application.Current.Resources["WizardCompleteColor"];
                });
            };

		    FinalizadosLayout.GestureRecognizers.Add(finalizadosTap);
        }


		private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Each list has its own property name, so a change to one never touches the other
			// list's empty label.
			if (e.PropertyName == "Viajes")
			{
			    // Count() works on whatever enumerable the view model exposes; zero items shows
			    // the message label that overlays the list in the same grid cell, any item hides
			    // it.
			    if (_vm.Viajes.Count() == 0)
			    {
			        LabelListViajes.IsVisible = true;
			    }
			    else
			    {
			        LabelListViajes.IsVisible = false;
			    }
			}

		    if (e.PropertyName == "Finalizados")
		    {
                if (_vm.Finalizados.Count() == 0)
                {
                    LabelListViajesPasados.IsVisible = true;
                }
                else
                {
                    LabelListViajesPasados.IsVisible = false;
                }
            }
		}

        /// <summary>
        /// Rows in the past-trips list open the history page without listening for it to close, so
        /// nothing is reloaded afterwards.
        /// </summary>
        private void ListViewEspera_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var viaje = (Viaje)e.Item;
               
           Navigation.PushModalAsync(new HistoricoViajePage(viaje.IdRutaCliente));
            
        }


        /// <summary>
        /// For upcoming trips the page listens once for the history page's "PageClosed" message
        /// and, if it reports true, asks the view model to search again so the lists reflect the
        /// change.
        /// </summary>
        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Viaje viaje = (Viaje)e.Item;

            MessagingCenter.Subscribe<HistoricoViajePage, bool>(this, "PageClosed",(page, cancelado) => {
                // The handler removes its own subscription first, so each tap gets at most one
                // callback.
                MessagingCenter.Unsubscribe<HistoricoViajePage, bool>(this, "PageClosed");

                if (cancelado)
                {
                    _vm.Buscar();
                }
            });

            Navigation.PushModalAsync(new HistoricoViajePage(viaje.IdRutaCliente));



        }

        /// <summary>
        /// Builds a two-row outer grid: Wrapper fills the star row and the loading indicator spans
        /// both rows on top, so it covers everything while IsLoading is true. Wrapper has a 50-unit
        /// header row, a star row holding both lists and an auto row for the tabs at the bottom.
        /// The background image is pulled up by 50 and spans the header and list rows so the header
        /// sits on it. Every named element is registered at the end so FindByName can reach it.
        /// </summary>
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
            this.ListViewEspera.SetBinding(ListView.RefreshCommandProperty, "BuscarCommand");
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

        /// <summary>
        /// Registers the element under its name in the page scope and uses the same name as StyleId
        /// only when none was set, so an existing StyleId is kept.
        /// </summary>
        private static void Registrar(INameScope nameScope, string nombre, Element elemento)
        {
            nameScope.RegisterName(nombre, elemento);
            if (elemento.StyleId == null)
                elemento.StyleId = nombre;
        }

        /// <summary>
        /// Resolves a text key through TranslateExtension without a service provider, so the page
        /// can translate strings while building views in code.
        /// </summary>
        private static string Traducir(string clave)
        {
            return (string)new TranslateExtension { Text = clave }.ProvideValue(null);
        }

		/// <summary>
		/// Both lists draw their trips with the same card template.
		/// </summary>
		private object LoadViajeTemplate()
		{
			// A new ViajeCellTemplate is created per call, and every call returns a separate
			// ViewCell.
			return new ViajeCellTemplate().LoadDataTemplate();
		}

		private object LoadFinalizadoTemplate()
		{
			return new ViajeCellTemplate().LoadDataTemplate();
		}

		/// <summary>
		/// Builds the trip card shared by both lists; every value on it comes from bindings on the
		/// row's Viaje, so the same cell works for upcoming and past trips.
		/// </summary>
		private sealed class ViajeCellTemplate {
			
			internal object LoadDataTemplate() {
				ViewCell cell = new ViewCell();
				// Each cell gets its own name scope, separate from the page's scope.
				NameScope.SetNameScope(cell, new NameScope());

				global::Xamarin.Forms.PancakeView.PancakeView card = new global::Xamarin.Forms.PancakeView.PancakeView {
					Margin = new Thickness(10d, 5d, 10d, 5d),
					BackgroundColor = Color.White,
					HasShadow = true,
					HeightRequest = 150d
				};
				card.SetValue(global::Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(10d));

				// Three rows hold date, route and cost; column 0 is Auto and gets no children, so
				// it takes no width and all content lies in column 1.
				Grid cardGrid = new Grid {
					ColumnSpacing = 0d,
					RowSpacing = 0d
				};
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				Label dateLabel = new Label {
					Margin = new Thickness(5d, 5d, 0d, 0d),
					FontAttributes = FontAttributes.Bold,
					FontSize = 16d,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				Grid.SetRow(dateLabel, 0);
				Grid.SetColumn(dateLabel, 1);
				dateLabel.SetBinding(Label.TextProperty, new Binding("FechaString"));
				dateLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
				cardGrid.Children.Add(dateLabel);

				// Four auto rows: origin name and address, then destination name and address; the
				// route image spans all four in column 0 as a visual link between them.
				Grid routeGrid = new Grid {
					Margin = new Thickness(5d, 10d),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					RowSpacing = 0d
				};
				Grid.SetRow(routeGrid, 1);
				Grid.SetColumn(routeGrid, 1);
				routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				Image routeImage = new Image {
					Aspect = Aspect.AspectFit,
					HeightRequest = 60d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Source = "ruta.png",
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRowSpan(routeImage, 4);
				Grid.SetColumn(routeImage, 0);
				routeGrid.Children.Add(routeImage);

				Label originNameLabel = new Label {
					FontSize = 14d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				Grid.SetRow(originNameLabel, 0);
				Grid.SetColumn(originNameLabel, 1);
				originNameLabel.SetBinding(Label.TextProperty, new Binding("Origen.Nombre"));
				originNameLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
				routeGrid.Children.Add(originNameLabel);

				Label originAddressLabel = new Label {
					FontSize = 12d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				Grid.SetRow(originAddressLabel, 1);
				Grid.SetColumn(originAddressLabel, 1);
				originAddressLabel.SetBinding(Label.TextProperty, new Binding("Origen.Direccion"));
				originAddressLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
				routeGrid.Children.Add(originAddressLabel);

				Label destinationNameLabel = new Label {
					Margin = new Thickness(0d, 10d, 0d, 0d),
					FontSize = 14d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.End,
					VerticalTextAlignment = TextAlignment.End
				};
				Grid.SetRow(destinationNameLabel, 2);
				Grid.SetColumn(destinationNameLabel, 1);
				destinationNameLabel.SetBinding(Label.TextProperty, new Binding("Destino.Nombre"));
				destinationNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
				routeGrid.Children.Add(destinationNameLabel);

				Label destinationAddressLabel = new Label {
					FontSize = 12d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				Grid.SetRow(destinationAddressLabel, 3);
				Grid.SetColumn(destinationAddressLabel, 1);
				destinationAddressLabel.SetBinding(Label.TextProperty, new Binding("Destino.Direccion"));
				destinationAddressLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
				routeGrid.Children.Add(destinationAddressLabel);

				Label originTimeLabel = new Label {
					FontAttributes = FontAttributes.Bold,
					FontSize = 14d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				// Times go in column 2 on rows 0 and 3, so the origin time lines up with the
				// origin name and the destination time with the destination address.
				Grid.SetRow(originTimeLabel, 0);
				Grid.SetColumn(originTimeLabel, 2);
				originTimeLabel.SetBinding(Label.TextProperty, new Binding("Origen.HoraString"));
				originTimeLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
				routeGrid.Children.Add(originTimeLabel);

				Label destinationTimeLabel = new Label {
					FontAttributes = FontAttributes.Bold,
					FontSize = 14d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalOptions = LayoutOptions.Start,
					VerticalTextAlignment = TextAlignment.Start
				};
				Grid.SetRow(destinationTimeLabel, 3);
				Grid.SetColumn(destinationTimeLabel, 2);
				destinationTimeLabel.SetBinding(Label.TextProperty, new Binding("Destino.HoraString"));
				destinationTimeLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
				routeGrid.Children.Add(destinationTimeLabel);

				cardGrid.Children.Add(routeGrid);

				Label costLabel = new Label {
					Margin = new Thickness(5d, 5d, 5d, 5d),
					FontAttributes = FontAttributes.Italic,
					FontSize = 16d,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.End,
					VerticalTextAlignment = TextAlignment.End
				};
				Grid.SetRow(costLabel, 2);
				Grid.SetColumn(costLabel, 1);
				costLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");

				// The cost line joins a translated caption span with a bound amount span, so only
				// the amount changes per row.
				FormattedString costText = new FormattedString();
				TranslateExtension costCaption = new TranslateExtension { Text = "Costo" };
				Span captionSpan = new Span {
					Text = (string)costCaption.ProvideValue(null)
				};
				costText.Spans.Add(captionSpan);
				Span amountSpan = new Span();
				// {0:C} formats with the current culture; under en-US a Costo of 150 gives "
				// MX$150.00", shown right after the caption.
				amountSpan.SetBinding(Span.TextProperty, new Binding("Costo", stringFormat: " MX{0:C}"));
				costText.Spans.Add(amountSpan);
				costLabel.FormattedText = costText;
				cardGrid.Children.Add(costLabel);

				card.Content = cardGrid;
				cell.View = card;
				return cell;
			}
		}
    }
}
