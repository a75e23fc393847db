// Stand-in for Mono.Android's Android.Graphics, Android.Graphics.Drawables, Android.Views,
// Android.Widget, Android.Text and Android.Webkit. Nothing is drawn: views keep what they are
// given as plain properties, and drawing calls only record what they need to return.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Gray => new Color(0x88, 0x88, 0x88);
        public static Color White => new Color(0xff, 0xff, 0xff);

        /// <summary>
        /// Parses #RRGGBB or #AARRGGBB.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" throw here, though Android's parseColor accepts them, and
            // the leading # is optional here where Android requires it for hex.
            var hex = colorString.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new ArgumentException("Unknown color");
            }
            var v = uint.Parse(hex, NumberStyles.HexNumber);
            var a = hex.Length == 8 ? (int)(v >> 24) : 255;
            return new Color((int)(v >> 16) & 0xff, (int)(v >> 8) & 0xff, (int)v & 0xff, a);
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Style PaintStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style)
        {
            PaintStyle = style;
        }

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        /// <summary>
        /// No Android counterpart: the last circle added (centre x, y and radius).
        /// </summary>
        public (float X, float Y, float Radius)? Circle { get; private set; }

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
            Circle = (x, y, radius);
        }

        public sealed class Direction : Java.Lang.Object
        {
            public static readonly Direction Ccw = new Direction();
        }
    }

    /// <summary>
    /// Records the clip and the paths drawn on it (no Android counterpart for the records).
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        int _saveCount = 1;

        public Path Clip { get; private set; }
        public List<(Path Path, Paint Paint)> Drawn { get; } = new List<(Path, Paint)>();

        public int Save()
        {
            return _saveCount++;
        }

        public bool ClipPath(Path path)
        {
            // The path replaces the clip here; Android intersects it with the current clip.
            Clip = path;
            return true;
        }

        public void Restore()
        {
            // The clip is not popped here, unlike Android's restore, which returns it to what it
            // was at the matching save.
            _saveCount--;
        }

        public void DrawPath(Path path, Paint paint)
        {
            Drawn.Add((path, paint));
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // No pixels are copied, and a zero or negative size is accepted, where Android throws
            // IllegalArgumentException.
            return new Bitmap(dstWidth, dstHeight);
        }
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name, long size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; }
        public long Size { get; }

        /// <summary>
        /// Reads the font from the app's assets; a missing asset throws as on Android.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                using (var stream = mgr.Open(path))
                {
                    return new Typeface(path, stream.Length);
                }
            }
            catch (FileNotFoundException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();

        /// <summary>
        /// Padding is dropped here; Android keeps it and reports it through getPadding.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }

        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            // res is ignored here; Android takes the bitmap's target density from it.
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public Android.Views.GravityFlags Gravity { get; set; }
    }
}

namespace Android.Views
{
    public enum LayerType
    {
        None = 0,
        Software = 1
    }

    [Flags]
    public enum GravityFlags
    {
        Right = 5
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources => Context?.Resources ?? Resources.Shared;
        public Drawable Background { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public LayerType LayerType { get; private set; }

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public void SetLayerType(LayerType layerType, Paint paint)
        {
            LayerType = layerType;
        }

        /// <summary>
        /// Places the view; layout listeners hear about every layout pass.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            Width = r - l;
            Height = b - t;
            // changed is always true, and OnLayout and the listeners run on every call; Android
            // skips both when the bounds are unchanged and no layout was requested.
            OnLayout(true, l, t, r, b);
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs());
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public class LayoutChangeEventArgs : EventArgs
        {
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        /// <summary>
        /// A negative index throws here, where Android's getChildAt gives null for any index out of
        /// range.
        /// </summary>
        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            // A child that already has a parent is added again here; Android throws
            // IllegalStateException.
            _children.Add(child);
        }

        /// <summary>
        /// Draws each child through DrawChild, as Android's dispatchDraw does.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            foreach (var child in _children)
            {
                DrawChild(canvas, child, 0);
            }
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            child.Draw(canvas);
            return true;
        }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt End = new TruncateAt();
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public string Hint { get; set; }
        public Typeface Typeface { get; set; }
        public PaintFlags PaintFlags { get; set; } = PaintFlags.AntiAlias;
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public Color HintTextColor { get; private set; }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>
    /// Android.Webkit.WebView under another name: 001's WebViewRender.cs imports both
    /// Xamarin.Forms and Android.Webkit and names Xamarin.Forms' WebView unqualified, which a type
    /// called WebView here would make ambiguous. No page is loaded (no outside host is ever
    /// called), so a script evaluates to "null" as it does in an empty WebView, unless a test
    /// gives Script to stand in for the page.
    /// </summary>
    public class AWebView : Android.Views.View
    {
        public AWebView(Context context) : base(context)
        {
        }

        public static Func<string, string> Script { get; set; }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            var result = Script?.Invoke(script) ?? "null";
            resultCallback?.OnReceiveValue(new Java.Lang.String(result));
        }
    }
}
