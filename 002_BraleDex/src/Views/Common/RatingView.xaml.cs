/*
 * Shows a five-star rating whose bindable Rating runs from 0 to 10, where each unit is half a
 * star. Tapping a star writes an even value into Rating unless ReadOnly is set. The property
 * change override then redraws all five stars from the new value by swapping each star's text
 * among empty, half and filled glyphs from Icon. Size is handled the same way and copies one font
 * size onto every star.
 */
using BraleDex.Views.Shared;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingView : ContentView
    {
        /// <summary>
        /// InitializeComponent must run first, since it creates the StarOne to StarFive elements
        /// that the recognizers are attached to below.
        /// </summary>
        public RatingView()
        {
            InitializeComponent();
            // Star n sets Rating to 2n, so a tap always lands on a whole star; half-star values
            // such as 3 or 7 can only arrive through binding or code.
            StarOne.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.BeginInvokeOnMainThread(() =>
                {
                    // ReadOnly is read when the tap happens, not when the recognizer is built, so
                    // toggling it later takes effect without re-wiring the gestures.
                    if (!ReadOnly)
                        Rating = 2;
                }))
            });
            StarTwo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ReadOnly)
                        Rating = 4;
                }))
            });
            StarThree.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ReadOnly)
                        Rating = 6;
                }))
            });
            StarFour.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ReadOnly)
                        Rating = 8;
                }))
            });
            StarFive.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Device.BeginInvokeOnMainThread(() =>
                {
                    if (!ReadOnly)
                        Rating = 10;
                }))
            });
        }

        /// <summary>
        /// The binding mode is TwoWay by default, so a rating picked by tapping flows back to the
        /// bound source without the binding having to ask for it.
        /// </summary>
        public static BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(int), typeof(RatingView), default(int), BindingMode.TwoWay);

        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        /// <summary>
        /// The name is passed as a literal string rather than nameof, so it has to be kept in step
        /// with the ReadOnly property by hand.
        /// </summary>
        public static BindableProperty ReadOnlyProperty =
            BindableProperty.Create("ReadOnly", typeof(bool), typeof(RatingView), false,
                defaultBindingMode: BindingMode.OneWay);

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        /// <summary>
        /// Size is a whole-number font size with a default of 12, applied to all five stars at
        /// once.
        /// </summary>
        public static BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(int), typeof(RatingView), 12,
                BindingMode.OneWay);

        public int Size
        {
            get => (int)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// The base call comes first so the normal property-changed notification is raised before
        /// the stars are redrawn.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // All five stars get the same size, so the stars cannot be sized one by one through
            // this control.
            if (propertyName == nameof(Size))
            {
                StarOne.FontSize = Size;
                StarTwo.FontSize = Size;
                StarThree.FontSize = Size;
                StarFour.FontSize = Size;
                StarFive.FontSize = Size;
            }

            // Each case sets all five stars, not just the one that changed, so the display depends
            // only on the current value and never on the previous one.
            if (propertyName == nameof(Rating))
            {
                var empty = Icon.FAStarO;
                var half = Icon.FAStarHalfO;
                var filled = Icon.FAStar;

                // Every two points fill one star, and an odd remainder shows a half star in the
                // next slot. For example, 7 gives three filled stars, a half fourth star and an
                // empty fifth.
                switch (Rating)
                {
                    // Zero shows five empty stars, which is the same result as the default branch.
                    case 0:
                        StarOne.Text = empty;
                        StarTwo.Text = empty;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    // The odd values 1, 3, 5, 7 and 9 are the only ones that show a half glyph.
                    case 1:
                        StarOne.Text = half;
                        StarTwo.Text = empty;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 2:
                        StarOne.Text = filled;
                        StarTwo.Text = empty;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 3:
                        StarOne.Text = filled;
                        StarTwo.Text = half;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 4:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 5:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = half;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 6:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = filled;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                    case 7:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = filled;
                        StarFour.Text = half;
                        StarFive.Text = empty;
                        break;
                    case 8:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = filled;
                        StarFour.Text = filled;
                        StarFive.Text = empty;
                        break;
                    case 9:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = filled;
                        StarFour.Text = filled;
                        StarFive.Text = half;
                        break;
                    // Ten is the highest value that can be drawn and fills every star.
                    case 10:
                        StarOne.Text = filled;
                        StarTwo.Text = filled;
                        StarThree.Text = filled;
                        StarFour.Text = filled;
                        StarFive.Text = filled;
                        break;
                    // Values below 0 or above 10 are not clamped. They draw as five empty stars,
                    // while Rating itself keeps the out-of-range number.
                    default:
                        StarOne.Text = empty;
                        StarTwo.Text = empty;
                        StarThree.Text = empty;
                        StarFour.Text = empty;
                        StarFive.Text = empty;
                        break;
                }
            }
        }
    }
}
