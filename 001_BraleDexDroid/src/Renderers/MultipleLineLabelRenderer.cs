/*
 * Renderer for MultipleLineLabel that makes text longer than the element's MaxLines end with an
 * ellipsis.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using BraleDex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

[assembly: ExportRenderer(typeof(BraleDex.Views.Shared.MultipleLineLabel), typeof(MultipleLineLabelRenderer))]
namespace BraleDex.Droid.Renderers
{
    public class MultipleLineLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The control is kept for a new element, so its handler is added once.
            if(Control != null && e.OldElement == null)
            {
                // Each layout change sets the ellipsis again and reads MaxLines from the current
                // Element. A new MaxLines value therefore takes effect at the next layout.
                Control.LayoutChange += (s, arg) =>
                {
                    Control.Ellipsize = TextUtils.TruncateAt.End;
                    Control.SetMaxLines(((Views.Shared.MultipleLineLabel)Element).MaxLines);
                };
            }
        }
    }
}
