/*
 * Adds a LetterSpacing bindable property, default 0, whose change callback copies each new value
 * onto the Label's own CharacterSpacing; setting CharacterSpacing directly does not update
 * LetterSpacing.
 */
using Xamarin.Forms;

namespace BraleDex.Views.Common
{
    /// <summary>
    /// Label whose LetterSpacing is drawn through the Label's CharacterSpacing.
    /// </summary>
    public class LetterSpacingLabel : Label
    {
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create(nameof(LetterSpacing), typeof(double), typeof(LetterSpacingLabel), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((Label)bindable).CharacterSpacing = (double)newValue);

        public double LetterSpacing
        {
            get { return (double)GetValue(LetterSpacingProperty); }
            set { SetValue(LetterSpacingProperty, value); }
        }
    }
}
