/*
 * Stand-in for Rg.Plugins.Popup, which no registry serves: popup pages shown above the app's
 * pages. As in the real library, the navigation extensions ignore the INavigation they are called
 * on and work on one global popup stack, and popping an empty stack throws. A pushed popup is
 * enabled for alerts and gets Appearing, a removed one Disappearing; the pages below get neither.
 * The headless platform reads PopupStack to show the popups and hands them the back button and
 * taps on their background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public Animations.ScaleAnimation Animation { get; set; }

        // A tap outside the popup closes it unless an override returns false.
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.RemovePageAsync(this);
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    // Kept as set from XAML: the headless screen has no animations to run.
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack { get; } = new ReadOnlyCollection<PopupPage>(_popupStack);

        public static Task PushAsync(PopupPage page)
        {
            if (_popupStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            _popupStack.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public static Task PopAsync()
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(_popupStack[_popupStack.Count - 1]);
        }

        public static Task RemovePageAsync(PopupPage page)
        {
            if (!_popupStack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.PushAsync(page);
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.PopAsync();
        }
    }
}
