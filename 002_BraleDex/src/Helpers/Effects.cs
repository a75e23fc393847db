/*
 * Attached bindable properties that switch platform effects on Xamarin.Forms views. Setting
 * Circle, Underline, Shadow or CornerRadius runs the shared OnChanged callback, which adds the
 * matching RoutingEffect to the view or removes it. All properties are built in the static
 * constructor, which the runtime runs before any Set or Get helper reads a field. ShadowIOSColor
 * and ShadowSize have no callback: they only store values on the view for a platform effect to
 * read, and attach nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace BraleDex.Helpers
{
    public static class Effects
    {
        /// <summary>
        /// Boolean, default false; true attaches a CircleEffect to the view and false detaches it.
        /// </summary>
        public static readonly BindableProperty CircleProperty;

        class CircleEffect : RoutingEffect
        {
            /// <summary>
            /// RoutingEffect resolves this id to a platform effect registered under the same name;
            /// the other nested effect classes work the same way.
            /// </summary>
            public CircleEffect() : base("BraleDex.CircleEffect") { }
        }

        /// <summary>
        /// The fields have no initializers, so they stay null until they are assigned here; the
        /// Set/Get helpers below depend on this having run.
        /// </summary>
        static Effects()
        {
            if (CircleProperty == null)
            {
                CircleProperty = BindableProperty.Create("Circle", typeof(bool), typeof(Effects), false, BindingMode.OneWay,
                                                         null, OnChanged<CircleEffect, bool>);
            }

            if (UnderlineProperty == null)
            {
                UnderlineProperty = BindableProperty.Create("UnderlineProperty", typeof(bool), typeof(Effects), false, BindingMode.OneWay, null, OnChanged<UnderlineEffect, bool>);
            }

            if (ShadowProperty == null)
            {
                ShadowProperty = BindableProperty.CreateAttached("Shadow", typeof(bool), typeof(Effects), false,
                    BindingMode.OneWay, null, OnChanged<ShadowEffect, bool>);
            }


            // Gray and 5 are the values GetShadowIOSColor and GetShadowSize return for a view
            // where nothing was set.
            ShadowIOSColorProperty = BindableProperty.CreateAttached("ShadowIOSColor", typeof(Color), typeof(Effects), Color.Gray, BindingMode.OneWay, null, null);
            ShadowSizeProperty = BindableProperty.CreateAttached("ShadowSize", typeof(double), typeof(Effects), 5d, BindingMode.OneTime, null, null);

            if (CornerRadiusProperty == null)
            {
                // Default 0.0: setting a radius of 0 removes CornerRadiusEffect, and any other
                // value, such as 8, adds it once.
                CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(double), typeof(Effects), default(double), BindingMode.OneTime, null, OnChanged<CornerRadiusEffect, double>);
            }
        }

        /// <summary>
        /// Runs on each change of a property that names it. TEffect picks the effect type, and
        /// TProp the value type whose default means off. The new() constraint lets it build the
        /// effect. Bindables that are not Views are left unchanged.
        /// </summary>
        static void OnChanged<TEffect, TProp>(BindableObject bindable, object oldValue, object newValue) where TEffect : Effect, new()
        {
            var view = bindable as View;

            if (view == null)
                return;

            // Setting the default, false or 0, removes the first matching effect; any other value
            // adds an instance when the view has none, so one effect of a kind is attached.
            if (object.Equals(newValue, default(TProp)))
            {
                // Example: SetCircle(v, true) adds a CircleEffect, and SetCircle(v, false) finds
                // it here and removes it; if none is attached, nothing happens.
                var effect = view.Effects.FirstOrDefault(e => e is TEffect);
                if (effect == null)
                    return;
                view.Effects.Remove(effect);
            }
            else if (!view.Effects.Any(e => e is TEffect))
                view.Effects.Add(new TEffect());
        }

        public static void SetCircle(BindableObject view, bool circle)
        {
            view.SetValue(CircleProperty, circle);
        }

        public static bool GetCircle(BindableObject view)
        {
            return (bool)view.GetValue(CircleProperty);
        }

        #region UnderlineEffect

        public static readonly BindableProperty UnderlineProperty;

        class UnderlineEffect : RoutingEffect
        {
            public UnderlineEffect() : base("BraleDex.UnderlineEffect") { }
        }

        public static void SetUnderline(BindableObject view, bool underline)
        {
            view.SetValue(UnderlineProperty, underline);
        }

        public static bool GetUnderline(BindableObject view)
        {
            return (bool)view.GetValue(UnderlineProperty);
        }

        #endregion

        #region Shadow

        public static readonly BindableProperty ShadowProperty;

        class ShadowEffect : RoutingEffect
        {
            public ShadowEffect() : base("BraleDex.ShadowEffect")
            {
            }
        }

        public static void SetShadow(BindableObject view, bool shadow)
        {
            view.SetValue(ShadowProperty, shadow);
        }

        public static bool GetShadow(BindableObject view)
        {
            return (bool)view.GetValue(ShadowProperty);
        }

        public static readonly BindableProperty ShadowIOSColorProperty;

        public static void SetShadowIOSColor(BindableObject view, Color color)
        {
            view.SetValue(ShadowIOSColorProperty, color);
        }

        public static Color GetShadowIOSColor(BindableObject view)
        {
            return (Color)view.GetValue(ShadowIOSColorProperty);
        }

        public static readonly BindableProperty ShadowSizeProperty;

        /// <summary>
        /// Writes through SetValue like the other setters, so a property-changed callback would run
        /// here, but this property has none.
        /// </summary>
        public static void SetShadowSize(BindableObject view, double size)
        {
            view.SetValue(ShadowSizeProperty, size);
        }

        public static double GetShadowSize(BindableObject view)
        {
            return (double)view.GetValue(ShadowSizeProperty);
        }
        #endregion

        #region CornerRadiusEffect

        public static readonly BindableProperty CornerRadiusProperty;

        class CornerRadiusEffect : RoutingEffect
        {
            public CornerRadiusEffect() : base("BraleDex.CornerRadiusEffect")
            {
            }
        }

        /// <summary>
        /// Used for setting the corner radius for rounded corners.
        /// </summary>
        public static void SetCornerRadius(BindableObject view, double radius)
        {
            view.SetValue(CornerRadiusProperty, radius);
        }

        /// <summary>
        /// Used for getting the corner radius for rounded corners.
        /// </summary>
        public static double GetCornerRadius(BindableObject view)
        {
            return (double)view.GetValue(CornerRadiusProperty);
        }

        #endregion
    }
}
