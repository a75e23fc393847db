/*
 * Shows one Caracteristica as a tappable card and passes the user's choice out through a bound
 * command. Setting the Caracteristica property picks a mode and calls UpdateView(true). UpdateView
 * fills the labels from the selected sub-items and seeds the shared CaracteristicaSelection. A tap
 * copies the current Caracteristica and Mode into that same CaracteristicaSelection object and
 * executes SelectionCommand with it. Later changes to the object raise PropertyChanged, and the
 * labels are refreshed from its values.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
    public partial class SelectionCardView : ContentView
    {
        public static readonly BindableProperty SelectionCommandProperty = BindableProperty
            .Create(
                propertyName: "SelectionCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(SelectionCardView),
                defaultValue: default(ICommand),
                defaultBindingMode: BindingMode.TwoWay);

        public ICommand SelectionCommand
        {
            get { return (ICommand)GetValue(SelectionCommandProperty); }
            set { SetValue(SelectionCommandProperty, value); }
        }

        public static BindableProperty CaracteristicaProperty = BindableProperty
            .Create(
                propertyName: "Caracteristica",
                returnType: typeof(Caracteristica),
                declaringType: typeof(SelectionCardView),
                defaultValue: default(Caracteristica),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The same object is handed to every SelectionCommand call, so whatever the command
        /// changes on it shows up here through PropertyChanged.
        /// </summary>
        public CaracteristicaSelection CaracteristicaSelection { get; set; }
        /// <summary>
        /// Stays Unknown until a non-null Caracteristica is assigned.
        /// </summary>
        SelectionCardMode Mode;

        public Caracteristica Caracteristica
        {
            get { return (Caracteristica)GetValue(CaracteristicaProperty); }
            set { SetValue(CaracteristicaProperty, value); }
        }

        /// <summary>
        /// SelectionCommand must be bound before any card is tapped, because each tap calls Execute
        /// on it directly.
        /// </summary>
        public SelectionCardView()
        {
            InitializeComponent();

            CaracteristicaSelection = new CaracteristicaSelection()
            {
                CaracteristicaInicial = new Caracteristica(),
                CaracteristicasSeleccionadas = new List<Caracteristica>(),
                CaracteristicaFinal = new Caracteristica()
            };
            CaracteristicaSelection.PropertyChanged += CaracteristicaSelection_PropertyChanged;

            TapGestureRecognizer singleCardTapGestureRecognizer = new TapGestureRecognizer();
            // This tap queues its work on the main thread; the two range taps below run theirs
            // inside the tap handler.
            singleCardTapGestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CaracteristicaSelection.Caracteristica = Caracteristica;
                    CaracteristicaSelection.Mode = Mode;
                    SelectionCommand.Execute(CaracteristicaSelection);
                });
            };
            SingleCard.GestureRecognizers.Add(singleCardTapGestureRecognizer);

            TapGestureRecognizer multiCardInicioTapGestureRecognizer = new TapGestureRecognizer();
            multiCardInicioTapGestureRecognizer.Tapped += (s, e) =>
            {
                CaracteristicaSelection.Caracteristica = Caracteristica;
                CaracteristicaSelection.Mode = Mode;
                // RangeInicial marks which end of the range the user is choosing. The change
                // handler reads it to decide which of the two labels to refresh.
                CaracteristicaSelection.RangeInicial = true;
                SelectionCommand.Execute(CaracteristicaSelection);
            };
            MultiCardInicio.GestureRecognizers.Add(multiCardInicioTapGestureRecognizer);

            TapGestureRecognizer multiCardFinTapGestureRecognizer = new TapGestureRecognizer();
            multiCardFinTapGestureRecognizer.Tapped += (s, e) =>
            {
                CaracteristicaSelection.Caracteristica = Caracteristica;
                CaracteristicaSelection.Mode = Mode;
                CaracteristicaSelection.RangeInicial = false;
                SelectionCommand.Execute(CaracteristicaSelection);
            };
            MultiCardFin.GestureRecognizers.Add(multiCardFinTapGestureRecognizer);
        }

        /// <summary>
        /// Single and Multiple modes redraw the joined names of CaracteristicasSeleccionadas. Any
        /// other mode, including Unknown, updates only the start or end label, chosen by
        /// RangeInicial.
        /// </summary>
        private void CaracteristicaSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Mode == SelectionCardMode.Multiple || Mode == SelectionCardMode.Single)
            {
                SingleCardCaracteristicasSeleccionadas.Text = string.Join(", ", CaracteristicaSelection.CaracteristicasSeleccionadas.Select(x => x.Nombre));
            }
            else
            {
                if (CaracteristicaSelection.RangeInicial)
                {
                    MultiCardInicioCaracteristicaSeleccionada.Text = CaracteristicaSelection.CaracteristicaInicial?.Nombre;
                }
                else
                {
                    MultiCardFinCaracteristicaSeleccionada.Text = CaracteristicaSelection.CaracteristicaFinal?.Nombre;
                }
            }
        }

        /// <summary>
        /// Labels are filled only when there is a value, then fall back to "-" if still empty. The
        /// CaracteristicaSelection fields are overwritten only when initialize is true.
        /// </summary>
        void UpdateView(bool initialize = false)
        {
            // Reads the selected flags of the sub-items of Caracteristica; there must be a
            // Caracteristica with a non-null Caracteristicas list.
            var selectedItems = Caracteristica.Caracteristicas
                .Where(x => x.IsSelected).ToList();
            if (Mode == SelectionCardMode.Multiple || Mode == SelectionCardMode.Single)
            {
                SingleCardNombre.Text = $"{Caracteristica.Nombre}                                                    ";
                SingleCard.IsVisible = true;
                MultiCardInicio.IsVisible = false;
                MultiCardFin.IsVisible = false;
                if (selectedItems.Count > 0)
                {
                    SingleCardCaracteristicasSeleccionadas.Text = string.Join(", ", selectedItems.Select(x => x.Nombre));
                    if (initialize)
                        CaracteristicaSelection.CaracteristicasSeleccionadas = selectedItems;
                }
                if (string.IsNullOrEmpty(SingleCardCaracteristicasSeleccionadas.Text))
                {
                    SingleCardCaracteristicasSeleccionadas.Text = "-";
                }
            }
            else
            {
                MultiCardInicioNombre.Text = Caracteristica.Nombre;
                MultiCardFinNombre.Text = Caracteristica.Nombre;
                SingleCard.IsVisible = false;
                MultiCardInicio.IsVisible = true;
                MultiCardFin.IsVisible = true;
                // Range mode uses the first two selected sub-items in list order. For example,
                // selected [A, B, C] shows A as start and B as end, and C is ignored; with only
                // [A], the end shows "-".
                if (selectedItems.Count > 0)
                {
                    MultiCardInicioCaracteristicaSeleccionada.Text = selectedItems[0].Nombre;
                    if (initialize)
                        CaracteristicaSelection.CaracteristicaInicial = selectedItems[0];
                }
                if (selectedItems.Count > 1)
                {
                    MultiCardFinCaracteristicaSeleccionada.Text = selectedItems[1].Nombre;
                    if (initialize)
                        CaracteristicaSelection.CaracteristicaFinal = selectedItems[1];
                }

                if (string.IsNullOrEmpty(MultiCardInicioCaracteristicaSeleccionada.Text))
                {
                    MultiCardInicioCaracteristicaSeleccionada.Text = "-";
                }
                if (string.IsNullOrEmpty(MultiCardFinCaracteristicaSeleccionada.Text))
                {
                    MultiCardFinCaracteristicaSeleccionada.Text = "-";
                }
            }
        }

        /// <summary>
        /// Reacts to the Caracteristica bindable property. Assigning null leaves mode and labels
        /// unchanged.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if(propertyName == nameof(Caracteristica))
            {
                if (Caracteristica != null)
                {
                    // SeleccionMultiple is checked first, so a Caracteristica with both
                    // SeleccionMultiple and Rango true is shown as Multiple.
                    if(Caracteristica.SeleccionMultiple == true)
                    {
                        Mode = SelectionCardMode.Multiple;
                    }
                    else if(Caracteristica.Rango == true)
                    {
                        Mode = SelectionCardMode.Range;
                    }
                    else 
                    {
                        Mode = SelectionCardMode.Single;
                    }
                    UpdateView(true);
                }
            }
        }
    }
}
