/*
 * Grid that draws a vertical list of stations from a JSON string and shows a truck image on a row
 * chosen by a progress value. Changing Steps deserializes a list of Estacion and rebuilds every
 * row. Each station gets an icon row, and a connector line row separates neighbouring stations.
 * Changing Progreso replaces the truck image. The Camion field holds the current truck so a
 * station rebuild keeps it and a progress change can remove the old one.
 */
using BraleDex.Entities;
using BraleDex.Views.Shared;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    public class ViajeStepProgress : Grid
    {
        Image Camion;
        public ViajeStepProgress()
        {
            // Column 0 is sized to the icons and column 1 takes the remaining width for names and
            // addresses.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            RowSpacing = 0;
        }

        public string Steps
        {
            get { return (string)GetValue(StepsProperty); }
            set { SetValue(StepsProperty, value); }
        }

        public double Progreso
        {
            get { return (double)GetValue(ProgresoProperty); }
            set { SetValue(ProgresoProperty, value); }
        }


        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == StepsProperty.PropertyName)
            {
                List<Estacion> items;

                // A null or empty string gives no stations. JSON "null" deserializes to null,
                // which the items check below skips.
                if (string.IsNullOrEmpty(Steps))
                    items = new List<Estacion>();
                else
                    items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Estacion>>(Steps);


                // Se quitan las filas y estaciones anteriores; el camion se queda
                RowDefinitions.Clear();
                // Iterates over a copy, so removing children does not change the collection being
                // enumerated.
                foreach (var vista in new List<View>(Children))
                {
                    if (vista != Camion)
                        Children.Remove(vista);
                }

                if (items != null)
                {
                    //Total de elementos
                    int max = items.Count + (items.Count - 1);

                    // Se llenan la filas

                    for (int x = 0; x < max; x++)
                    {
                        // For n stations there are 2n−1 rows, for example 3 stations give 5 rows.
                        // With 0 stations max is −1, so no rows are added and the loop below does
                        // not run.
                        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    // Se ponen los iconos de fecha y textos

                    int cont = 0;

                    // i moves through the even station rows while cont counts stations, for
                    // example i = 0, 2, 4 maps to cont = 0, 1, 2.
                    for (int i = 0; i < max; i = i + 2)
                    {
                        StackLayout iconLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 2,
                            HorizontalOptions = LayoutOptions.StartAndExpand
                        };

                        // A boarding station gets a level-up icon in the secondary colour, and an
                        // alighting one a level-down icon in the primary colour. A station with
                        // neither gets a transparent level-up icon, which keeps the same spacing
                        // without a visible icon.
                        FontAwesomeIcon icon = new FontAwesomeIcon()
                        {
                            FontSize = 30,
                            Text = items[cont].Sube ? Icon.FALevelUp : items[cont].Baja ? Icon.FALevelDown : Icon.FALevelUp,
                            TextColor = items[cont].Sube ? (Color)Application.Current.Resources["SecondaryTextColor"] : items[cont].Baja ? (Color)Application.Current.Resources["PrimaryTextColor"] : Color.Transparent
                        };

                        Image icono = new Image
                        {
                            Source = "estacion_marker.png",
                            Aspect = Aspect.AspectFill,
                            HeightRequest = 30,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };

                        StackLayout textoLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Spacing = 2,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand
                        };

                        Label titulo = new Label
                        {
                            Text = items[cont].Nombre,
                            HorizontalOptions = LayoutOptions.Start
                        };

                        Label direccion = new Label()
                        {
                            Text = items[cont].Direccion,
                            HorizontalOptions = LayoutOptions.Start,
                            LineBreakMode = LineBreakMode.TailTruncation
                        };

                        iconLayout.Children.Add(icon);
                        iconLayout.Children.Add(icono);

                        textoLayout.Children.Add(titulo);
                        textoLayout.Children.Add(direccion);

                        Children.Add(iconLayout, 0, i);
                        Children.Add(textoLayout, 1, i);

                        // The text spans the station row and the connector row below it, so a long
                        // name and address can use the connector's height.
                        Grid.SetRowSpan(textoLayout, 2);
                        // Adds connectors only between stations. With max 5 the line is added for
                        // i 0 and 2, but not for i 4.
                        if (i < max - 1)
                        {
                            var line = new BoxView
                            {
                                BackgroundColor = Color.Silver,
                                HeightRequest = 45,
                                WidthRequest = 1,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0, 0, 30, 0)
                            };

                            // The line sits in column 0 on the odd row and is pushed right by a 30
                            // margin so it runs under the icons.
                            Children.Add(line, 0, i + 1);
                        }

                        cont++;
                    }
                }
            }

            if (propertyName == ProgresoProperty.PropertyName)
            {

                // The truncated doubled progress picks the row: 1 gives row 2 (second station),
                // and 1.5 or 1.7 give row 3 (the connector after it).
                int pos = (int)(Progreso * 2); // !! indicador del posicion en camino


                Image camion = new Image
                {
                    Source = "transporte.png",
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    ClassId = "camion"
                };

                // The previous truck is removed before the new one is added, so at most one truck
                // is shown.
                if (Camion != null)
                {
                    Children.Remove(Camion);
                }
                // The truck shares column 0 with the station icons and is centred vertically in
                // its row.
                Children.Add(camion, 0, pos);
                Camion = camion;
            }
        }
        /// <summary>
        /// Defaults to an empty string, which produces no stations.
        /// </summary>
        public static readonly BindableProperty StepsProperty = BindableProperty.Create(nameof(Steps), typeof(string), typeof(ViajeStepProgress), "");

        /// <summary>
        /// Defaults to 0, which maps to row 0, the first station.
        /// </summary>
        public static readonly BindableProperty ProgresoProperty = BindableProperty.Create(nameof(Progreso), typeof(double), typeof(ViajeStepProgress), 0d);
    }
}
