/*
 * Lets the user switch items of a list on or off and read the chosen ones back. Each item is
 * wrapped in a WrappedSelection that holds its own IsSelected flag and raises PropertyChanged when
 * that flag changes. A ListView shows one row per wrapper, with a switch bound to the flag. A tap
 * on a row flips it. For Caracteristica items with Multiple false, WrappedItem_PropertyChanged
 * clears every other row. GetSelection collects the wrapped items whose flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BraleDex.Entities;
using BraleDex.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Full-screen page: a 50-unit header row holding a banner image and a navigation label, and
    /// below it a ListView filling the rest.
    /// </summary>
    public class SelectMultipleBasePage<T> : ContentPage
    {
        /// <summary>
        /// Read only by WrappedItem_PropertyChanged, and only for Caracteristica items. For any
        /// other T, selection is never limited to one row.
        /// </summary>
        public bool Multiple { get; set; }

        public List<WrappedSelection<T>> WrappedItems = new List<WrappedSelection<T>>();

        /// <summary>
        /// The flags live only in the wrappers, so toggling never writes back to the items
        /// themselves. Callers read the result with GetSelection.
        /// </summary>
        public SelectMultipleBasePage(List<T> items, bool multiple = true, string title = "")
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Multiple = multiple;

            // Only a Caracteristica brings its own IsSelected, so only those rows start with their
            // previous state; rows of any other type start off.
            if (typeof(T) == typeof(Caracteristica))
            {
                WrappedItems = items.Select(item => new WrappedSelection<T>
                {
                    Item = item,
                    IsSelected = ((Caracteristica)(object)item).IsSelected,
                }).ToList();
            }
            else
            {
                WrappedItems = items.Select(item => new WrappedSelection<T>
                {
                    Item = item,
                    IsSelected = false,
                }).ToList();
            }

            // Subscribing after the wrappers are built means setting their initial values raised
            // no handler calls.
            foreach (var x in WrappedItems)
            {
                x.PropertyChanged += WrappedItem_PropertyChanged;
            }

            var listview = new Xamarin.Forms.ListView
            {
                ItemsSource = WrappedItems,
                ItemTemplate = new DataTemplate(typeof(WrappedItemSelectionTemplate)),
                SeparatorColor = Color.FromHex("#DC0083"),
            };

            // Clearing SelectedItem after the toggle lets the same row be tapped again. That
            // clearing raises ItemSelected once more with a null item, which the guard below
            // returns on.
            listview.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var wrappedItem = (WrappedSelection<T>)e.SelectedItem;
                // Negating always changes the value, so the wrapper always raises PropertyChanged
                // here.
                wrappedItem.IsSelected = !wrappedItem.IsSelected;
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;
            };

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star},
                },
            };
            var mainLabelNavigation = new MainLabelNavigation
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsMap = false,
                IsModal = true,
                IsVisibleMenu = false,
                LabelText = title,
            };
            // Added to row 0 by default. At 100 units tall with a -50 top margin, the image rises
            // 50 above the row, so only its lower 50 units line up with the 50-unit header row.
            var imagenNavbar = new Image
            {
                HeightRequest = 100,
                Margin = new Thickness(0, -50, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = "main_button.png",
                VerticalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFill
            };
            grid.Children.Add(imagenNavbar);
            grid.Children.Add(mainLabelNavigation);
            // Column 0, row 1: the list takes the star-sized row under the header.
            grid.Children.Add(listview, 0, 1);
            Content = grid;
        }

        /// <summary>
        /// Runs after any wrapper's flag changes, whether it was turned on or off. For
        /// Caracteristica in single mode, it sets every row with a different IdCaracteristica to
        /// off. The handler is detached around each write so clearing a row does not call back into
        /// this method, while the row's switch binding is still notified.
        /// </summary>
        void WrappedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (typeof(T) == typeof(Caracteristica))
            {
                Caracteristica caracteristicaCambiada = (Caracteristica)(object)((WrappedSelection<T>)sender).Item;
                if (!Multiple)
                {
                    foreach (var x in WrappedItems)
                    {
                        Caracteristica caracteristica = (Caracteristica)(object)x.Item;
                        if (caracteristicaCambiada.IdCaracteristica != caracteristica.IdCaracteristica)
                        {
                            x.PropertyChanged -= WrappedItem_PropertyChanged;
                            x.IsSelected = false;
                            x.PropertyChanged += WrappedItem_PropertyChanged;
                        }
                    }
                }
            }
        }

        void SelectAll()
        {
            foreach (var item in WrappedItems)
            {
                item.IsSelected = true;
            }
        }

        void SelectNone()
        {
            foreach (var item in WrappedItems)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Keeps the order of the original list. For example, items A, B, C with A and C on return
        /// [A, C]; nothing on gives an empty list.
        /// </summary>
        public List<T> GetSelection()
        {
            var selectedItems = WrappedItems.Where(item => item.IsSelected).Select(wrappedItem => wrappedItem.Item).ToList();
            return selectedItems;
        }

        public class WrappedSelection<T1> : INotifyPropertyChanged
        {
            public T1 Item { get; set; }

            private bool isSelected = false;

            /// <summary>
            /// The empty delegate means the event can be raised without a null check even when
            /// nobody has subscribed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    // Setting the same value raises nothing, so listeners only ever see real
                    // changes.
                    if (isSelected != value)
                    {
                        isSelected = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }
        }

        /// <summary>
        /// Row layout: the text of Item.Texto plus an info icon on the left and a switch bound to
        /// IsSelected on the right.
        /// </summary>
        public class WrappedItemSelectionTemplate : ViewCell
        {
            public WrappedItemSelectionTemplate()
            {
                var nameLabel = new Label
                {

                };
                nameLabel.SetBinding(Label.TextProperty, "Item.Texto");
                nameLabel.VerticalTextAlignment = TextAlignment.Center;
                nameLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                var toggle = new Switch
                {

                };
                var infoIcon = new FontAwesomeIcon
                {
                    Text = Shared.Icon.FAInfoCircle,
                    FontFamily = "FontAwesome",
                    FontSize = 20,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        nameLabel,
                        infoIcon
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };                

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // Attached to the text-and-icon area, so a tap there shows the description in an
                // alert. The switch is outside that area and is not affected.
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    // Only a Caracteristica has a description to show; other item types show none.
                    Caracteristica caracteristica = (BindingContext as WrappedSelection<Caracteristica>)?.Item;
                    if (caracteristica == null)
                        return;
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(caracteristica.Nombre, caracteristica.Descripcion, "Ok");
                };
                layout.GestureRecognizers.Add(tapGestureRecognizer);

                toggle.SetBinding(Switch.IsToggledProperty, "IsSelected");

                var relativeLayout = new RelativeLayout
                {
                    Margin = new Thickness(10, 0),
                };
                // For a parent width of 360, the text area starts at x 5 and is 300 wide, so it
                // ends at 305.
                relativeLayout.Children.Add(layout,
                    Constraint.Constant(5),
                    Constraint.Constant(5),
                    Constraint.RelativeToParent(p => p.Width - 60),
                    Constraint.RelativeToParent(p => p.Height - 10)
                );
                // The switch starts 55 from the right edge and is 50 wide. At width 360 it spans
                // 305 to 355, right after the text area, leaving 5 units free on the right.
                relativeLayout.Children.Add(toggle,
                    Constraint.RelativeToParent(p => p.Width - 55),
                    Constraint.Constant(5),
                    Constraint.Constant(50),
                    Constraint.RelativeToParent(p => p.Height - 10)
                );
                View = relativeLayout;
            }
        }
    }
}
