/*
 * Stand-in for Xamarin.Forms.PancakeView, which no registry serves: the container with the corner
 * radius, shadow and border the app sets (XAML in Views/CustomerDataPage.xaml, Border in
 * Views/FilterCollectionsPage.xaml.cs), as a plain ContentView. The headless platform draws no
 * corners, shadows or borders; the values are kept for whoever reads them.
 */
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(PancakeView), false);

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null);

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }
    }

    public class Border
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }
    }
}
