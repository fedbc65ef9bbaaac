/*
 * Android renderer for the BMImage control that draws the image with an optional color tint, a
 * circular clip and a stroked border. The tint is applied as a color filter on the native view
 * when the element changes and again at the start of every child draw. Changes to the source,
 * tint, border or circle properties only invalidate the view, so DrawChild reads the new values on
 * the next pass.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Math = System.Math;
using Color = Xamarin.Forms.Color;
using LorleLix.UI.Controls;
using Application = Android.App.Application;

[assembly: ExportRenderer(typeof(BMImage), typeof(LorleLix.UI.Droid.BMImageRenderer))]

namespace LorleLix.UI.Droid
{
    public class BMImageRenderer : ImageRenderer
    {
        public BMImageRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);

            SetColorTint();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Image.SourceProperty.PropertyName ||
                e.PropertyName == BMImage.TintColorProperty.PropertyName ||
                e.PropertyName == BMImage.BorderColorProperty.PropertyName ||
                e.PropertyName == BMImage.BorderSizeProperty.PropertyName ||
                e.PropertyName == BMImage.IsCircleProperty.PropertyName)
            {
                Invalidate();
            }
        }

        protected override bool DrawChild(Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            SetColorTint();

            bool isCircle = ((BMImage)Element).IsCircle;
            float borderSize = ((BMImage)Element).BorderSize;
            Android.Graphics.Color borderColor = ((BMImage)Element).BorderColor.ToAndroid();

            try
            {
                float borderSizePx = 0;
                if (borderSize > 0)
                {
                    float pixelDensity = Application.Context.Resources.DisplayMetrics.Density;
                    // Converts the border size to device pixels and always rounds up. For example,
                    // a size of 2 at density 2.0 gives ceil(4 + 0.5) = 5 px.
                    borderSizePx = (float)Math.Ceiling((borderSize * pixelDensity) + 0.5f);
                }

                float outerRadius = 0;
                var borderPath = new Path();

                var result = true;
                if (isCircle)
                {
                    outerRadius = Math.Min(Width, Height) / 2f;

                    // A stroke is centered on its path, so the radius shrinks by half the stroke
                    // width to keep the border inside the view. For a 100x80 view with a 5 px
                    // border, the radius is 40 - 2.5 = 37.5.
                    outerRadius -= borderSizePx / 2;

                    borderPath.AddCircle(Width / 2.0f, Height / 2.0f, outerRadius, Path.Direction.Ccw);

                    // Save and Restore limit the circular clip to the child draw, so the border
                    // drawn afterwards is not clipped.
                    canvas.Save();
                    canvas.ClipPath(borderPath);
                    result = base.DrawChild(canvas, child, drawingTime);
                    borderPath.Dispose();
                    canvas.Restore();

                    // The first path was disposed above, so the same circle is rebuilt for the
                    // border stroke.
                    borderPath = new Android.Graphics.Path();
                    borderPath.AddCircle(Width / 2.0f, Height / 2.0f, outerRadius, Path.Direction.Ccw);
                }
                else
                {
                    result = base.DrawChild(canvas, child, drawingTime);
                    // The rectangle lies on the view edges, so half of the border stroke falls
                    // outside the view.
                    borderPath.AddRect(0.0f, 0.0f, Width, Height, Path.Direction.Ccw);
                }

                if (borderSizePx > 0)
                {
                    using (var borderPaint = new Paint { AntiAlias = true, StrokeWidth = borderSizePx })
                    {
                        borderPaint.SetStyle(Paint.Style.Stroke);
                        borderPaint.Color = borderColor;
                        canvas.DrawPath(borderPath, borderPaint);
                    }
                }

                borderPath.Dispose();

                return result;
            }
            catch (Exception) { }

            // If any drawing step throws, the child is drawn plainly, with no clip and no border.
            return base.DrawChild(canvas, child, drawingTime);
        }

        private void SetColorTint()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            // A transparent tint means no tint, so any existing filter is cleared. Any other color
            // replaces the filter with a SrcIn filter, which keeps the image's alpha and paints it
            // in the tint color.
            if (((BMImage)Element).TintColor.Equals(Color.Transparent))
            {
                if (Control.ColorFilter != null)
                {
                    Control.ClearColorFilter();
                }
            }
            else
            {
                var porterDuffColorFilter = new PorterDuffColorFilter(((BMImage)Element).TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                Control.SetColorFilter(porterDuffColorFilter);
            }
        }
    }
}
