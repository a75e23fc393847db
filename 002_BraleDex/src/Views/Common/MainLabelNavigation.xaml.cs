/*
 * A navigation header view with a back arrow, a menu icon and an extra button, each driven by
 * two-way bindable properties. Tapping the arrow (flecha) pops the current page, from the modal
 * stack when IsModal is true and from the navigation stack otherwise. Tapping the menu icon or the
 * extra button runs its bound command with its parameter and then raises its event. Each of these
 * two taps first checks its visibility flag and does nothing when the flag is false.
 * InitializeComponent must run before the gesture recognizers are attached, because it creates the
 * named XAML elements they use.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BraleDex.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainLabelNavigation  : ContentView
    {
        /// <summary>
        /// Read when the arrow is tapped, so changing it later changes which stack the next tap
        /// pops.
        /// </summary>
        public static BindableProperty IsModalProperty = BindableProperty.Create(nameof(IsModal), typeof(bool), typeof(MainLabelNavigation), false, BindingMode.TwoWay);
        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public static BindableProperty IsMapProperty = BindableProperty.Create(nameof(IsMap), typeof(bool), typeof(MainLabelNavigation), false, BindingMode.TwoWay);
        public bool IsMap
        {
            get => (bool)GetValue(IsMapProperty);
            set => SetValue(IsMapProperty, value);
        }

        public static BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(RoundedLabel), "", BindingMode.TwoWay);
        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        /// <summary>
        /// Defaults to true, unlike the other flags, which default to false.
        /// </summary>
        public static BindableProperty IsVisibleTextProperty = BindableProperty.Create(nameof(IsVisibleText), typeof(bool), typeof(RoundedLabel), true, BindingMode.TwoWay);
        public bool IsVisibleText
        {
            get => (bool)GetValue(IsVisibleTextProperty);
            set => SetValue(IsVisibleTextProperty, value);
        }

        /// <summary>
        /// Also gates the menu tap: when false, a tap neither runs Command nor raises Clicked, even
        /// if a command is bound.
        /// </summary>
        public static BindableProperty IsVisibleMenuProperty = BindableProperty.Create(nameof(IsVisibleMenu), typeof(bool), typeof(MainLabelNavigation), false, BindingMode.TwoWay);
        public bool IsVisibleMenu
        {
            get => (bool)GetValue(IsVisibleMenuProperty);
            set => SetValue(IsVisibleMenuProperty, value);
        }
        /// <summary>
        /// Run with CommandParameter on a menu tap. When it is null, only the Clicked event fires.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<MainLabelNavigation, ICommand>(p => p.Command, null, BindingMode.TwoWay);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create<MainLabelNavigation, object>(p => p.CommandParameter, null, BindingMode.TwoWay);
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        /// <summary>
        /// Raised after Command has run, with EventArgs.Empty and this view as sender.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Gates the extra button tap in the same way IsVisibleMenu gates the menu tap.
        /// </summary>
        public static BindableProperty IsVisibleExtraButtonProperty = BindableProperty.Create(nameof(IsVisibleExtraButton), typeof(bool), typeof(MainLabelNavigation), false, BindingMode.TwoWay);
        public bool IsVisibleExtraButton
        {
            get => (bool)GetValue(IsVisibleExtraButtonProperty);
            set => SetValue(IsVisibleExtraButtonProperty, value);
        }
        /// <summary>
        /// Defaults to white when nothing is bound.
        /// </summary>
        public static BindableProperty ExtraButtonIconColorProperty = BindableProperty.Create(nameof(ExtraButtonIconColor), typeof(Color), typeof(MainLabelNavigation), Color.White, BindingMode.TwoWay);
        public Color ExtraButtonIconColor
        {
            get => (Color)GetValue(ExtraButtonIconColorProperty);
            set => SetValue(ExtraButtonIconColorProperty, value);
        }
        public static BindableProperty ExtraButtonIconProperty = BindableProperty.Create(nameof(ExtraButtonIcon), typeof(string), typeof(MainLabelNavigation), string.Empty, BindingMode.TwoWay);
        public string ExtraButtonIcon
        {
            get => (string)GetValue(ExtraButtonIconProperty);
            set => SetValue(ExtraButtonIconProperty, value);
        }
        /// <summary>
        /// Run with CommandExtraButtonParameter on an extra button tap, before ClickedExtraButton
        /// is raised.
        /// </summary>
        public static readonly BindableProperty CommandExtraButtonProperty = BindableProperty.Create<MainLabelNavigation, ICommand>(p => p.CommandExtraButton, null, BindingMode.TwoWay);
        public ICommand CommandExtraButton
        {
            get => (ICommand)GetValue(CommandExtraButtonProperty);
            set => SetValue(CommandExtraButtonProperty, value);
        }
        public static readonly BindableProperty CommandExtraButtonParameterProperty = BindableProperty.Create<MainLabelNavigation, object>(p => p.CommandExtraButtonParameter, null, BindingMode.TwoWay);
        public object CommandExtraButtonParameter
        {
            get => GetValue(CommandExtraButtonParameterProperty);
            set => SetValue(CommandExtraButtonParameterProperty, value);
        }
        public event EventHandler ClickedExtraButton;
        public MainLabelNavigation()
        {
            // Creates flecha, MenuIcon and ExtraButton from the XAML. The handlers below reference
            // them, so this call has to come first.
            InitializeComponent();
            // The arrow's handler chooses the stack only from IsModal. It does not check
            // IsVisibleMenu or IsVisibleExtraButton.
            flecha.GestureRecognizers.Add(new TapGestureRecognizer(async view =>
            {
                if (IsModal)
                {
                    Navigation.PopModalAsync();
                }
                else
                {
                    Navigation.PopAsync();
                }
            }));
            var TapMenuIcon = new TapGestureRecognizer();
            TapMenuIcon.Tapped += (s, e) =>
            {
                // The work is queued to the main thread. IsVisibleMenu and Command are therefore
                // read when the queued action runs, not at the moment of the tap.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (IsVisibleMenu)
                    {
                        if (Command != null)
                        {
                            // Execute is called directly. CanExecute is not consulted here, so a
                            // command that reports false still runs.
                            Command.Execute(CommandParameter);
                        }
                        // Raised whether or not a Command was bound, as long as IsVisibleMenu is
                        // true.
                        Clicked?.Invoke(this, EventArgs.Empty);
                    }
                });
            };
            var TapExtraButtonIcon = new TapGestureRecognizer();
            TapExtraButtonIcon.Tapped += (s, e) =>
            {
                // Same dispatch as the menu tap. IsVisibleExtraButton and CommandExtraButton are
                // read when the queued action runs.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (IsVisibleExtraButton)
                    {
                        if (CommandExtraButton != null)
                        {
                            CommandExtraButton.Execute(CommandExtraButtonParameter);
                        }
                        // Raised whether or not CommandExtraButton was bound, as long as
                        // IsVisibleExtraButton is true.
                        ClickedExtraButton?.Invoke(this, EventArgs.Empty);
                    }
                });
            };
            // Until these recognizers are added, taps on the menu icon and the extra button have
            // no effect.
            MenuIcon.GestureRecognizers.Add(TapMenuIcon);
            ExtraButton.GestureRecognizers.Add(TapExtraButtonIcon);
        }
    }
}
