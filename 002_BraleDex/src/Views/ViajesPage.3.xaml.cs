#pragma warning disable 1591

using BraleDex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views {
	
	
	public partial class ViajesPage : ContentPage {
		
		private sealed partial class cj {
			
			/// <summary>
			/// Builds one list cell per trip. Every binding path is resolved against the cell's
			/// BindingContext, which is the trip item for that row.
			/// </summary>
			internal object LoadDataTemplate() {
				ViewCell cell = new ViewCell();
				// Gives each cell its own name scope, so names registered inside one cell don't
				// clash with those in other cells.
				NameScope.SetNameScope(cell, new NameScope());

				global::Xamarin.Forms.PancakeView.PancakeView card = new global::Xamarin.Forms.PancakeView.PancakeView {
					Margin = new Thickness(10d, 5d, 10d, 5d),
					BackgroundColor = Color.White,
					HasShadow = true,
					HeightRequest = 150d
				};
				card.SetValue(global::Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new CornerRadius(10d));

				Grid cardGrid = new Grid {
					ColumnSpacing = 0d,
					RowSpacing = 0d
				};
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// With the card fixed at 150 high, this star row gets whatever the date row and
				// cost row leave over. A taller route block is clipped instead of growing the
				// card.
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
				// A dynamic resource, so the text color follows the resource whenever it is
				// replaced at runtime, e.g. on a theme switch.
				dateLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
				cardGrid.Children.Add(dateLabel);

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
				// Spans all four rows so one route icon runs alongside both the origin and the
				// destination lines.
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

				// The top margin opens a gap between the origin pair (rows 0–1) and the
				// destination pair (rows 2–3). This label is bottom-aligned so it sits next to its
				// own address.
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
				// This goes in row 3, beside the destination address rather than the destination
				// name. Origin time is in row 0, beside the origin name.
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
				// Shares row 2 with nothing else in the card grid. That Auto row sits under the
				// star row, keeping the cost pinned to the card's bottom.
				Grid.SetRow(costLabel, 2);
				Grid.SetColumn(costLabel, 1);
				costLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");

				FormattedString costText = new FormattedString();
				TranslateExtension costCaption = new TranslateExtension { Text = "Costo" };
				// The caption is translated once, when the cell is built, by calling ProvideValue
				// directly. It won't change if the language changes while this cell is alive.
				Span captionSpan = new Span {
					Text = (string)((IMarkupExtension)costCaption).ProvideValue(null)
				};
				costText.Spans.Add(captionSpan);
				Span amountSpan = new Span();
				// The leading space keeps the amount apart from the caption. {0:C} uses the
				// current culture's currency format, so a Costo of 150.5 under a culture whose
				// symbol is "$" shows " MX$150.50". The MX prefix is always added, whatever the
				// culture.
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

#pragma warning restore 1591
