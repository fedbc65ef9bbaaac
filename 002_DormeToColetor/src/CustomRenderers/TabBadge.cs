using Xamarin.Forms;

namespace DormeTo.Coletor.CustomRenderers
{
    /// <summary>
    /// The badge text of a tab page (a count), set on the page and drawn by the platform's tabbed
    /// page renderer.
    /// </summary>
    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), null);

        public static string GetBadgeText(BindableObject view)
        {
            return (string)view.GetValue(BadgeTextProperty);
        }

        public static void SetBadgeText(BindableObject view, string value)
        {
            view.SetValue(BadgeTextProperty, value);
        }
    }
}
