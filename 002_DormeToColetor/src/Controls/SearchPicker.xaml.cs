/*
 * Shows a popup list that the user narrows by typing and then picks one entry from. The
 * constructor binds the list to the caller's collection. Each keystroke builds a filtered copy and
 * rebinds the list, while the caller's collection stays the reference for indexes. A tap stores
 * the entry and its index in the full collection, raises both selection events, then closes the
 * popup. The optional New label closes the popup and opens a data page chosen by the name of
 * ItemType, passing InstrumentType along for instrument models.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPicker : PopupPage
    {
        /// <summary>
        /// Full list supplied by the caller and assigned only in the constructor, so every reported
        /// index refers to it.
        /// </summary>
        ObservableCollection<PopupItem> Items;
        /// <summary>
        /// Entries currently shown. It starts as the same instance as Items and is replaced by a
        /// filtered copy on each search.
        /// </summary>
        ObservableCollection<PopupItem> VisibleItems;

        public PopupItem SelectItem { get; set; }

        public int SelectedIndex { get; set; }
        public Type ItemType { get; set; }

        public InstrumentType InstrumentType { get; set; }
        public event EventHandler SelectionChanged;
        public event EventHandler SelectionIndexChanged;

        public SearchPicker(ObservableCollection<PopupItem> items, bool hasNewButton = false, Type type = null, InstrumentType instrumentType = null)
        {
            InitializeComponent();
            
            Items = items;
            VisibleItems = items;
            lstItems.ItemsSource = VisibleItems;
            ItemType = type;
            InstrumentType = instrumentType;

            lstItems.ItemTapped += LstProjects_ItemTappedAsync;
            lblNew.IsVisible = hasNewButton;
            lblNew.Text = AppResources.New;
            lblCancel.Text = AppResources.Cancel;

            srcItem.Placeholder = AppResources.Search;
        }

        async void LstProjects_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            SelectItem = e.Item as PopupItem;
            // The index is looked up in the full list, not the filtered one. With items A, B, C
            // and the filter "c", tapping C gives 2, not 0.
            SelectedIndex = Items.IndexOf(SelectItem);

            // Both events pass their value as the sender, a PopupItem and then a boxed int, so
            // handlers must cast it. They run before the popup closes.
            SelectionChanged?.Invoke(SelectItem, new EventArgs());
            SelectionIndexChanged?.Invoke(SelectedIndex, new EventArgs());

            await Navigation.PopPopupAsync();
        }

        protected override void OnAppearing()
        {
            // Invoked when the page is navigated to.
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Invoked when the page is closed.
            base.OnDisappearing();
        }

        protected virtual Task OnAppearingAnimationEnd()
        {
            return Content.FadeTo(0.5);
        }

        protected virtual Task OnDisappearingAnimationBegin()
        {
            return Content.FadeTo(1);
        }

        // ### Overrided methods ###

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return base.OnBackgroundClicked();
        }

        async void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closes without raising any events, so SelectItem and SelectedIndex keep their
            // earlier values.
            await Navigation.PopPopupAsync();
        }

        async void Search_Picker_Data(System.Object sender, EventArgs e)
        {
            // The popup is closed before the data page is pushed. A type name that matches no case
            // only closes it.
            await Navigation.PopPopupAsync();

            switch (ItemType.Name)
            {
                case "Supplier":
                    await App.PushAsync(new SupplierDataPage());
                    break;
                case "InstrumentModel":
                    await App.PushAsync(new InstrumentModelDataPage(InstrumentType));
                    break;
                default:
                    break;
            }
        }
        void SearchBar_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // Matching is a case-insensitive substring test, done by lowercasing both sides. Empty
            // text keeps every entry, because every string contains the empty string.
            VisibleItems = new ObservableCollection<PopupItem>(Items.Where(i => i.Text.ToLower().Contains(e.NewTextValue.ToLower())));

            // A new collection is built each time, so the list has to be rebound to it.
            lstItems.ItemsSource = VisibleItems;
        }
    }
}
