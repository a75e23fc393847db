/*
 * Registered for every Label, so each label in the app gets the FontAwesome.ttf typeface from the
 * app assets when its native control is first set up.
 */
using Android.Graphics;
using BraleDex.Droid;
using BraleDex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(FontAwesomeIconRenderer))]

namespace BraleDex.Droid.Renderers
{
    public class FontAwesomeIconRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The typeface is set only when no earlier element existed, since a reused control
            // keeps the font already set.
            if (e.OldElement == null)
            {
                var font = Typeface.CreateFromAsset(Forms.Context.Assets, "FontAwesome.ttf");
                Control.Typeface = font;
            }
        }
    }
}
