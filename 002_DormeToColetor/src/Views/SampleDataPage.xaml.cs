/*
 * Shows and edits one instrument's sample data on a tabbed page. The constructor localizes the
 * labels, builds a SampleDataViewModel around the sample and the additional-fields layout, and
 * subscribes to tab-switch messages. Tapping the class, sector or service order field opens a
 * SearchPicker popup listing the view model's items. The matching handler finds the chosen item by
 * Identifier and writes it onto ViewModel.Sample. Back navigation depends on CanClose: while it is
 * false, a discard prompt is shown, and accepting it sets CanClose and calls OnBackButtonPressed
 * again to close the page.
 */
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleDataPage : TabbedPage
    {
        public SampleDataViewModel ViewModel { get; set; }
        /// <summary>
        /// Starts false and is set true only after the user confirms discarding changes, which is
        /// what lets OnBackButtonPressed close the page.
        /// </summary>
        public bool CanClose { get; set; }

        public SampleDataPage(Instrument sample)
        {
            InitializeComponent();

            lblCode.Text = DormeTo.Coletor.Resources.AppResources.Code;
            lblSampleClass.Text = DormeTo.Coletor.Resources.AppResources.SampleClass;
            lblSector.Text = DormeTo.Coletor.Resources.AppResources.Sector;
            lblServiceOrder.Text = DormeTo.Coletor.Resources.AppResources.ServiceOrder;
            // The view model gets stlAditionalFields so it can fill that layout with the fields of
            // the selected sample class.
            ViewModel = new SampleDataViewModel(sample, stlAditionalFields);
            BindingContext = ViewModel;
            Title = DormeTo.Coletor.Resources.AppResources.SampleData;
            cpGeneral.Title = DormeTo.Coletor.Resources.AppResources.GeneralData;
            cpAditionalFields.Title = DormeTo.Coletor.Resources.AppResources.AditionalFields;
            lblNoAditionalFields.Text = DormeTo.Coletor.Resources.AppResources.SampleClassHasNoAditionalField;
            lblAddress.Text = DormeTo.Coletor.Resources.AppResources.Address;
            lblPalceName.Text = DormeTo.Coletor.Resources.AppResources.CollectPlaceName;
            lblExpirationDate.Text = DormeTo.Coletor.Resources.AppResources.SampleExpirationDate;
            lblCollectDate.Text = DormeTo.Coletor.Resources.AppResources.CollectDate;
            lblCollectTime.Text = DormeTo.Coletor.Resources.AppResources.CollectTime;
            CanClose = false;

            // Lets SampleDataViewModel switch tabs: index 0 shows general data, any other value
            // shows the additional fields tab.
            MessagingCenter.Subscribe<SampleDataViewModel, int>(this, "CHANGE_TAB", (sender, tabIndex) =>
            {
                if (tabIndex == 0)
                    CurrentPage = cpGeneral;
                else
                    CurrentPage = cpAditionalFields;
            });
        }

        /// <summary>
        /// Builds popup items from SampleClasses, carrying Identifier as the key the selection
        /// handler matches on. The push is not awaited, so this returns while the popup stays open.
        /// </summary>
        private void TapGestureRecognizer_TappedClass(object sender, EventArgs e)
        {
            ObservableCollection<PopupItem> poItems = new ObservableCollection<PopupItem>();

            foreach (var item in ViewModel.SampleClasses)
            {
                poItems.Add(new PopupItem() { Text = item.Name, Identifier = item.Identifier }) ;
            }
            var choosePop = new SearchPicker(poItems);
            choosePop.SelectionChanged += PopupSampleClass_SelectionChanged;
            Navigation.PushPopupAsync(choosePop);
        }

        private void PopupSampleClass_SelectionChanged(object sender, EventArgs e)
        {
            // The handler receives the selected PopupItem as sender, not the picker itself.
            string identifier = (sender as PopupItem).Identifier;
            // FirstOrDefault yields null when no class has that identifier, and that null is then
            // stored as the selection.
            InstrumentType selectedItem = ViewModel.SampleClasses.FirstOrDefault(it => it.Identifier == identifier);

            // The selection is set first so LoadAditionalFields rebuilds the additional fields for
            // the new class before the sample's InstrumentType is updated.
            ViewModel.SampleClassSelected = selectedItem;
            ViewModel.LoadAditionalFields(ViewModel.SampleClassSelected);
            ViewModel.Sample.InstrumentType = ViewModel.SampleClassSelected;
        }

        private void TapGestureRecognizer_TappedSector(object sender, EventArgs e)
        {
            ObservableCollection<PopupItem> poItems = new ObservableCollection<PopupItem>();

            // Same popup pattern as the class picker, listing sectors by Name.
            foreach (var item in ViewModel.Sectors)
                poItems.Add(new PopupItem() { Text = item.Name, Identifier = item.Identifier });
            var choosePop = new SearchPicker(poItems);
            choosePop.SelectionChanged += PopupSector_SelectionChanged;
            Navigation.PushPopupAsync(choosePop);
        }

        private void PopupSector_SelectionChanged(object sender, EventArgs e)
        {
            string identifier = (sender as PopupItem).Identifier;
            Sector selectedItem = ViewModel.Sectors.FirstOrDefault(it => it.Identifier == identifier);

            ViewModel.Sample.CurrentSector = selectedItem;
        }

        private void TapGestureRecognizer_TappedServiceOrder(object sender, EventArgs e)
        {
            ObservableCollection<PopupItem> poItems = new ObservableCollection<PopupItem>();

            // Service orders are listed by CodeFormated rather than by a name.
            foreach (var item in ViewModel.ServiceOrders)
                poItems.Add(new PopupItem() { Text = item.CodeFormated, Identifier = item.Identifier });
            var choosePop = new SearchPicker(poItems);
            choosePop.SelectionChanged += PopupServiceOrder_SelectionChanged;
            Navigation.PushPopupAsync(choosePop);
        }

        private void PopupServiceOrder_SelectionChanged(object sender, EventArgs e)
        {
            string identifier = (sender as PopupItem).Identifier;
            ServiceOrder selectedItem = ViewModel.ServiceOrders.FirstOrDefault(it => it.Identifier == identifier);

            ViewModel.Sample.OrderService = selectedItem;
        }

        /// <summary>
        /// Being async void, this runs without being awaited, so OnBackButtonPressed returns before
        /// the user answers the prompt.
        /// </summary>
        private async void MessageAsync()
        {
            if (await DisplayAlert(null, DormeTo.Coletor.Resources.AppResources.DiscardChanges, DormeTo.Coletor.Resources.AppResources.Discard, DormeTo.Coletor.Resources.AppResources.Cancel))
            {
                CanClose = true;
                // With CanClose now true, this call skips the prompt and closes the page.
                OnBackButtonPressed();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (!CanClose)
            {
                MessageAsync();
                // Returning true marks the back press as handled, so the page stays open while the
                // prompt is shown.
                return true;
            }
            base.OnBackButtonPressed();
            // The page is popped through App.PopAsync, and false is returned after the base
            // handler runs.
            Coletor.App.PopAsync();
            return false;
        }
    }
}
