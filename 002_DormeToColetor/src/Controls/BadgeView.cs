/*
 * A Frame whose content is one small white centred Label. The Text and BadgeColor properties push
 * each new value through their propertyChanged callbacks, into that label and into the frame's
 * background.
 */
using Xamarin.Forms;

namespace DormeTo.Coletor.Controls
{
    /// <summary>
    /// A small round mark with a short text (a count) on the badge colour.
    /// </summary>
    public class BadgeView : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeView)bindable)._label.Text = (string)newValue);

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(BadgeView), Color.Red,
                propertyChanged: (bindable, oldValue, newValue) => ((BadgeView)bindable).BackgroundColor = (Color)newValue);

        private readonly Label _label;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color BadgeColor
        {
            get { return (Color)GetValue(BadgeColorProperty); }
            set { SetValue(BadgeColorProperty, value); }
        }

        public BadgeView()
        {
            Padding = 0;
            HasShadow = false;
            // A corner radius of 8 on a height of 16 is half the height, so both ends of the badge
            // are half-circles.
            CornerRadius = 8;
            HeightRequest = 16;
            // propertyChanged does not run for the default value, so the constructor copies
            // BadgeColor (Red unless set) into the background itself.
            BackgroundColor = BadgeColor;
            Content = _label = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }
    }
}
