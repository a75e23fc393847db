using BraleDex.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.OS;

[assembly: ExportRenderer(typeof(Image), typeof(ImageCircleRenderer))]
namespace BraleDex.Droid.Renderers
{
    public class ImageCircleRenderer : ImageRenderer
    {
        /// <summary>
        /// OnElementChanged event override to intialise renderers
        /// </summary>
        /// <param name="e"></param>
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // Run only for the first time
            if (e.OldElement == null)
            {
                // This will enable your renderer to draw shapes
                if (Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.JellyBeanMr2)
                {
                    // Hardware layers do not clip to paths on older versions, so drawing is forced
                    // into software.
                    SetLayerType(Android.Views.LayerType.Software, null);
                }
            }
        }

        /// <summary>
        /// Will be called whenever UI control are updated.
        /// Important: UI updates are not synchronized with page redraw.
        /// Updates are made before page is redrawn or even between multiple updates before single redraw.
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="child"></param>
        /// <param name="drawingTime"></param>
        /// <returns></returns>
        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            try
            {
                // The clip circle is shrunk by half the 10 pixel stroke; for a 100 by 80 view the
                // radius is 40 - 5 = 35.
                int radius = System.Math.Min(Width, Height) / 2;
                int strokeWidth = 10;
                radius -= strokeWidth / 2;

                //Create path to clip
                Path path = new Path();
                path.AddCircle((float)(Width / 2), (float)(Height / 2), (float)radius, Path.Direction.Ccw);
                // Save and Restore bracket the clip so the border drawn afterwards is not clipped
                // away.
                canvas.Save();
                canvas.ClipPath(path);

                //Call base implementation to update UI of control.
                //Only after it is called, your changes can be visible.
                var result = base.DrawChild(canvas, child, drawingTime);

                //Restore canvas
                canvas.Restore();

                // Drawing a border on a clipped edge
                // https://forums.xamarin.com/discussion/15146/clipping-a-canvas-with-rounded-corners
                path = new Path();
                // The white 5 pixel border is drawn on the same circle after the child, so it
                // covers the clipped edge.
                path.AddCircle((float)(Width / 2), (float)(Height / 2), (float)radius, Path.Direction.Ccw);
                var paint = new Paint();
                paint.AntiAlias = true;
                paint.StrokeWidth = 5; //Border width
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = Android.Graphics.Color.White;
                canvas.DrawPath(path, paint);

                paint.Dispose();
                path.Dispose();
                //Return result
                return result;
            }
            catch (Exception ex)
            {
            }
            // If drawing the circle throws, the child is drawn again unclipped as a fallback.
            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
