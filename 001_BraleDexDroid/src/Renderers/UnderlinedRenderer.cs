using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using BraleDex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BraleDex.Views.Common.Underlined), typeof(UnderlinedRenderer))]
namespace BraleDex.Droid.Renderers
{
    /// <summary>
    /// Customizations for the Label control
    /// </summary>
    public class UnderlinedRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Labels whose IsUnderlined is false keep their default paint flags.
            if (Control != null && Element != null && ((Views.Common.Underlined)Element).IsUnderlined)
            {
                // Underline is added to the paint flags already set, such as anti-aliasing.
                Control.PaintFlags |= PaintFlags.UnderlineText;
            }
        }
    }
}
