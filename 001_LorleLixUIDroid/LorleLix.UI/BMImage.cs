/*
 * Declares four bindable properties on an Image, each with a property wrapper that reads and
 * writes through GetValue and SetValue. The class draws nothing itself; it only carries the values
 * that the platform renderers read. Until a page sets them, a BMImage hands its renderer both
 * colours Transparent, a border size of 0f and IsCircle false.
 */
using Xamarin.Forms;

namespace LorleLix.UI.Controls
{
    /// <summary>
    /// An Image that the platform renderers tint (Transparent means no tint), clip to a circle and
    /// stroke with a border.
    /// </summary>
    public class BMImage : Image
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(BMImage), Color.Transparent);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BMImage), Color.Transparent);

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(float), typeof(BMImage), 0f);

        public static readonly BindableProperty IsCircleProperty =
            BindableProperty.Create(nameof(IsCircle), typeof(bool), typeof(BMImage), false);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// The getter unboxes straight to float, so the value stored must be a float, the type the
        /// property was created with.
        /// </summary>
        public float BorderSize
        {
            get { return (float)GetValue(BorderSizeProperty); }
            set { SetValue(BorderSizeProperty, value); }
        }

        public bool IsCircle
        {
            get { return (bool)GetValue(IsCircleProperty); }
            set { SetValue(IsCircleProperty, value); }
        }
    }
}
