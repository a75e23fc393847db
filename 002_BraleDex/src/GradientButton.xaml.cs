/*
 * A Grid-based button that plays a short press animation on tap, then runs its bound Command and
 * raises Clicked. Text, IconText and IconFontSize are bindable. Each property-changed callback
 * calls the matching CLR setter, and that setter pushes the value into the TextLabel or FaIcon
 * child. This way both bindings and direct assignment reach the visuals.
 */
using BraleDex.Views.Shared;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BraleDex
{
    public partial class GradientButton : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<GradientButton, ICommand>(p => p.Command, default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create<GradientButton, object>(p => p.CommandParameter, default(object), BindingMode.TwoWay);

        public event EventHandler Clicked;

        /// <summary>
        /// Runs on every change, including binding updates. Calling the setter again stores an
        /// equal value, so the callback does not fire a second time.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(GradientButton), string.Empty, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var ctrl = (GradientButton)bindable;
            ctrl.Text = (string)newValue;
        });

        public static BindableProperty IconTextProperty = BindableProperty.Create("IconText", typeof(string), typeof(GradientButton), string.Empty, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var ctrl = (GradientButton)bindable;
            ctrl.IconText = (string)newValue;
        });

        /// <summary>
        /// Defaults to 14, but that default is never pushed to FaIcon because the callback only
        /// runs when the value changes.
        /// </summary>
        public static BindableProperty IconFontSizeProperty = BindableProperty.Create("IconFontSize", typeof(double), typeof(GradientButton), 14d, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var ctrl = (GradientButton)bindable;
            ctrl.IconFontSize = (double)newValue;
        });

        public GradientButton()
        {
            InitializeComponent();

            // Taps go through a gesture recognizer because a Grid raises no click event of its
            // own.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Checked here and again after the animation, since IsEnabled can change
                    // during the two 50 ms scale steps.
                    if (IsEnabled)
                    {
                        // Shrinks to 80% and back around a point just above and left of the
                        // centre.
                        AnchorX = 0.48;
                        AnchorY = 0.48;
                        await this.ScaleTo(0.8, 50);
                        await this.ScaleTo(1, 50);

                        if (Command != null && IsEnabled)
                        {
                            Command.Execute(CommandParameter);
                        }

                        // Clicked fires even without a Command, after it when both are set, and
                        // only while the button is still enabled.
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
                // Labels are only ever made visible here. Setting blank text later empties the
                // label but leaves it shown.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    TextLabel.IsVisible = true;
                }
            }
        }

        public string IconText
        {
            get { return (string)GetValue(IconTextProperty); }
            set
            {
                SetValue(IconTextProperty, value);
                FaIcon.Text = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    FaIcon.IsVisible = true;
                }
            }
        }

        public double IconFontSize
        {
            get { return (double) GetValue(IconFontSizeProperty); }
            set
            {
                SetValue(IconFontSizeProperty, value);
                // Only the size changes; a hidden icon stays hidden until IconText is set to
                // non-blank text.
                FaIcon.FontSize = value;
            }
        }
    }
}
