/*
 * Implements a tappable calendar toggle on a Grid that flips its Checked state on each tap while
 * enabled, then runs the bound Command with CommandParameter and raises CheckedChanged with the
 * new state. DiaText, FechaText and Checked live in bindable properties. Their CLR setters copy
 * the value into the child views Dia, Fecha and CalendarImage. OnPropertyChanged re-runs those
 * setters, so values that arrive through bindings reach the children too.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarSwitchButton : Grid
	{
        public CalendarSwitchButton()
		{
			InitializeComponent();

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                // The toggle runs on the main thread because it changes child views through the
                // Checked setter.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (IsEnabled)
                    {
                        // Inverts the state, for example false to true, which also switches the
                        // image to calendar_selected.png.
                        if (Checked == false)
                            Checked = true;
                        else
                            Checked = false;

                        // The command runs after the toggle, so it sees the new Checked value.
                        if (Command != null && IsEnabled)
                        {
                            Command.Execute(CommandParameter);
                        }

                        // Handlers must cast the EventArgs to CalendarSwitchButtonEventArgs to
                        // read the new state.
                        CheckedChanged?.Invoke(this, new CalendarSwitchButtonEventArgs(Checked));
                    }
                });
            };

            this.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public event EventHandler CheckedChanged;

        public ICommand Command
        {
            set { SetValue(CommandProperty, value); }
            get { return (ICommand)GetValue(CommandProperty); }
        }
        public object CommandParameter
        {
            set { SetValue(CommandParameterProperty, value); }
            get { return GetValue(CommandParameterProperty); }
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create<CalendarSwitchButton, ICommand>(
                p => p.Command, null, BindingMode.OneWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create<CalendarSwitchButton, object>(
                p => p.CommandParameter, null, BindingMode.OneWay);

        public static BindableProperty DiaTextProperty = BindableProperty.Create("DiaText", typeof(string), typeof(CalendarSwitchButton), string.Empty, BindingMode.TwoWay);

        public string DiaText
        {
            get
            {
                return (string)GetValue(DiaTextProperty);
            }
            set
            {
                SetValue(DiaTextProperty, value);
                // Dia is changed only here, so the setter must run for the label to show the text.
                Dia.Text = value;
            }
        }

        public static BindableProperty FechaTextProperty = BindableProperty.Create("FechaText", typeof(string), typeof(CalendarSwitchButton), string.Empty, BindingMode.TwoWay);

        public string FechaText
        {
            get
            {
                return (string)GetValue(FechaTextProperty);
            }
            set
            {
                SetValue(FechaTextProperty, value);
                Fecha.Text = value;
            }
        }

        public static BindableProperty CheckedProperty = BindableProperty.Create("Checked", typeof(bool), typeof(CalendarSwitchButton), default(bool), BindingMode.TwoWay);

        public bool Checked
        {
            get
            {
                return (bool)GetValue(CheckedProperty);
            }
            set
            {
                SetValue(CheckedProperty, value);

                if (value)
                {
                    // Only the image source marks the state; there is no other visual cue.
                    CalendarImage.Source = "calendar_selected.png";
                }
                else
                {
                    CalendarImage.Source = "calendar_unselected.png";
                }
            }
        }

        /// <summary>
        /// Reassigning each property to its own value runs the CLR setter, which pushes the stored
        /// value into the matching child view after a binding change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "DiaText")
            {
                DiaText = DiaText;
            }
            if (propertyName == "FechaText")
            {
                FechaText = FechaText;
            }
            if (propertyName == "Checked")
            {
                Checked = Checked;
            }
        }
    }

    public class CalendarSwitchButtonEventArgs : EventArgs
    {
        public CalendarSwitchButtonEventArgs(bool newValue)
        {
            NewValue = newValue;
        }

        /// <summary>
        /// Holds the Checked value as it was after the tap.
        /// </summary>
        public bool NewValue { get; set; }
    }
}
