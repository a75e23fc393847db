/*
 * A Grid-based button with GradientButton's tap behaviour but only a text label. On tap it shrinks
 * to 80% and back over two 50 ms steps. Then, if it is still enabled, it runs Command with
 * CommandParameter and raises Clicked.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BraleDex
{
    public partial class GradientButtonSec : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<GradientButtonSec, ICommand>(p => p.Command, default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create<GradientButtonSec, object>(p => p.CommandParameter, default(object), BindingMode.TwoWay);

        public event EventHandler Clicked;

        /// <summary>
        /// Binding updates reach TextLabel only through this callback, because the binding engine
        /// calls SetValue and not the Text setter.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(GradientButtonSec), string.Empty, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var ctrl = (GradientButtonSec)bindable;
            ctrl.Text = (string)newValue;
        });

        public GradientButtonSec()
        {
            InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (IsEnabled)
                    {
                        AnchorX = 0.48;
                        AnchorY = 0.48;
                        await this.ScaleTo(0.8, 50);
                        await this.ScaleTo(1, 50);

                        // Checked again after the animation because the button may have been
                        // disabled while it ran. Clicked still fires when no Command is set.
                        if (Command != null && IsEnabled)
                        {
                            Command.Execute(CommandParameter);
                        }

                        if (IsEnabled)
                        {
                            Clicked?.Invoke(this, EventArgs.Empty);
                        }
                    }
                });
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                TextLabel.Text = value;
                // Visibility is only switched on. Blank text set later clears the label but leaves
                // it visible.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    TextLabel.IsVisible = true;
                }
            }
        }
    }
}
