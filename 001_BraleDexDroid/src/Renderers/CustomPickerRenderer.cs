/*
 * Renderer for CustomPicker. When the picker has an Icon name, it replaces the native background
 * with a gray stroked border layered under the icon. The icon is scaled to 50 by 50 pixels and
 * sits at the right edge, and the hint color is set too.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using BraleDex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BraleDex.Views.Common.CustomPicker), typeof(CustomPickerRenderer))]
namespace BraleDex.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        Views.Common.CustomPicker element;

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            element = (Views.Common.CustomPicker)Element;

            // Pickers with no Icon keep the default native background and hint color.
            if (Control != null && Element != null && !string.IsNullOrEmpty(element.Icon))
            {
                Control.Background = AddPickerStyles(element.Icon);
                Control.SetHintTextColor(Android.Graphics.Color.ParseColor("#533f95"));
            }
        }
        /// <summary>
        /// Layer 0 is the gray stroked outline with 10 pixels of padding. Layer 1 is the icon,
        /// drawn on top of it.
        /// </summary>
        public LayerDrawable AddPickerStyles(string imagePath)
        {
            var editTextBackground = new ShapeDrawable();
            editTextBackground.Paint.Color = Android.Graphics.Color.Gray;
            editTextBackground.SetPadding(10, 10, 10, 10);
            editTextBackground.Paint.SetStyle(Android.Graphics.Paint.Style.Stroke);

            var layers = new Drawable[] { editTextBackground, GetDrawable(imagePath) };
            var layerDrawable = new LayerDrawable(layers);
            // A zero inset on every side makes the border layer fill the whole control.
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);

            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            // The drawable is looked up by resource name, and the cast below needs it to be a
            // BitmapDrawable. Any other drawable type throws InvalidCastException.
            var imageDrawable = ResourceManager.GetDrawable(Resources, imagePath);
            var imageBitmap = ((BitmapDrawable)imageDrawable).Bitmap;
            var img = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(imageBitmap, 50, 50, true));
            // Right gravity keeps the 50 by 50 icon at its own size at the right edge instead of
            // stretching it across the layer.
            img.Gravity = Android.Views.GravityFlags.Right;

            return img;
        }
    }
}
