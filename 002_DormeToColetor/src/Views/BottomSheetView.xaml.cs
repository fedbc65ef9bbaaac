/*
 * A sheet of options over the page. Tapping an option closes the sheet and then raises
 * SeletectItem with that option as the item; closing it any other way (back, a tap outside)
 * raises SeletectItem with a null item.
 */
using DormeTo.Coletor.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetView : PopupPage
    {
        private bool _chosen;

        public BottomSheetViewModel ViewModel { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        public event EventHandler<ItemTappedEventArgs> SeletectItem;

        public BottomSheetView(string title, List<BottomSheetItem> items)
        {
            InitializeComponent();

            BindingContext = ViewModel = new BottomSheetViewModel(title, items);

            lstOptions.ItemTapped += LstOptions_ItemTapped;
        }

        private async void LstOptions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            _chosen = true;
            await ViewModel.SelectItem(e.Item as BottomSheetItem);
            SeletectItem?.Invoke(this, e);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (!_chosen)
                SeletectItem?.Invoke(this, new ItemTappedEventArgs(null, null));
        }
    }
}
