/*
 * Shows the caller's items in a list inside a popup, with the given title and a localized cancel
 * label. Tapping an item stores it in SelectItem, raises both selection events with that item's
 * Identifier as the sender, and then pops the top popup. Tapping cancel pops the popup without
 * raising any event.
 */
using DormeTo.Coletor.Resources;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPicker : PopupPage
    {
        private readonly ObservableCollection<PopupItem> _items;
        public PopupItem SelectItem { get; set; }
        public int SelectedIndex { get; set; }

        public event EventHandler SelectionChanged;
        public event EventHandler SelectionIndexChanged;

        public PopUpPicker(ObservableCollection<PopupItem> items, string popUpTitle)
        {
            InitializeComponent();

            Title = popUpTitle;

            // The collection is kept by reference, so items the caller adds or removes later also
            // change the open list.
            this._items = items;

            lstItems.ItemsSource = this._items;

            lstItems.ItemTapped += LstProjects_ItemTappedAsync;
            lblCancel.Text = AppResources.Cancel;
        }

        private async void LstProjects_ItemTappedAsync(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            SelectItem = e.Item as PopupItem;
            // The sender is the tapped item's Identifier, not this page. Both events carry the
            // same value, so handlers must cast sender to read the choice.
            SelectionChanged?.Invoke(SelectItem.Identifier, new EventArgs());
            SelectionIndexChanged?.Invoke(SelectItem.Identifier, new EventArgs());
            // This pops whichever popup is topmost on the main page's navigation.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #region Implement of Page Life Circle
        // ### Overrided methods which can prevent closing a popup page ###

        // Invoked when a hardware back button is pressed
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        #endregion

        #region Customized Animations override

        protected virtual Task OnAppearingAnimationEnd()
        {
            return Content.FadeTo(0.5);
        }

        protected virtual Task OnDisappearingAnimationBegin()
        {
            return Content.FadeTo(1);
        }

        #endregion

        private async void Close_Clicked(object sender, EventArgs e)
        {
            // Closing here leaves SelectItem as it was and raises neither selection event.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true);
        }
    }
}
