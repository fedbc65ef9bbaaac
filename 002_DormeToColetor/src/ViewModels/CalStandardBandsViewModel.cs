/*
 * Lists the standard bands of a collection's selected table and offers actions on them. The
 * constructor captures row indexes and the indexes of SMC/SMP columns once, so later table changes
 * are not reflected in them. Option menus appear as a bottom sheet on Android and as an action
 * sheet elsewhere, and both routes end in ExecuteAction, which opens a selection page or removes
 * the selected band. Refresh rebuilds Bands from the table's StandardBands and sets IsFirst and
 * IsLast on the ends of the list. Removal edits both the table's list and Bands so the two stay
 * consistent.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.CollectionData;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Extensions;
using Microsoft.AppCenter.Crashes;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class CalStandardBandsViewModel : BaseViewModel
    {
        /// <summary>
        /// Keeps the most recently pushed sheet so its selection handler can detach itself.
        /// </summary>
        private BottomSheetView _bottomSheet;

        private List<int> _columns;
        private List<int> _rows;

        private CalStandardBand _selectedItem;

        public ICommand OptionsCommand { get; private set; }

        public CalStandardBand SelectedItem
        {
            get => _selectedItem;
            set
            {
                // ItemTap is not awaited, so the setter returns while the option menu is still
                // open. Assigning null, as ExecuteAction does, opens no menu.
                SetProperty(ref _selectedItem, value, nameof(SelectedItem));

                if (value != null)
                    ItemTap(value);
            }
        }

        public Model.Collection Collection { get; private set; }

        public ObservableRangeCollection<CalStandardBand> Bands { get; set; }

        public CalStandardBandsViewModel(Model.Collection collection)
        {
            Collection = collection;
            // Row indexes go to the band selection page, while standard selection receives the row
            // objects themselves.
            _rows = Collection.SelectedTable.Rows.Select(r => r.RowIndex).ToList();
            _columns = Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).Select(c => c.Index).ToList();
            Bands = new ObservableRangeCollection<CalStandardBand>();

            OptionsCommand = new Command(ExecuteOptionsCommand);
        }

        public async Task ExecuteClearStandardCommand()
        {
            // Clears only after confirmation, emptying both the displayed list and the table's
            // list.
            if (await App.Current.MainPage.DisplayAlert(AppResources.RemoveStandards, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.Cancel))
            {
                Bands.Clear();
                Collection.SelectedTable.StandardBands.Clear();
            }
        }

        /// <summary>
        /// Offers only removal, and ExecuteAction removes whatever SelectedItem holds when the
        /// choice arrives.
        /// </summary>
        private async Task ItemTap(CalStandardBand calStandardBand)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>
                {
                    new BottomSheetItem{ Name = AppResources.ActionRemoveStandard, Icon = "ic_delete"}
                };

                await ShowOptionsBottomSheet(AppResources.TitleStandardOptions, items);
            }
            else
            {
                await ShowOptionsActionSheet(AppResources.TitleStandardOptions, new[] { AppResources.ActionRemoveStandard });
            }
        }

        private async void ExecuteOptionsCommand()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>
                {
                    new BottomSheetItem{ Name = AppResources.ActionSelectionStandard, Icon = "weight_kilogram"},
                    new BottomSheetItem{ Name = AppResources.ActionSelectionStandardBand, Icon = "ic_range"}
                };

                await ShowOptionsBottomSheet(AppResources.Standards, items);
            }
            else
            {
                await ShowOptionsActionSheet(AppResources.Standards, new[] { AppResources.ActionSelectionStandard, AppResources.ActionSelectionStandardBand });
            }
        }

        private async Task ShowOptionsActionSheet(string title, string[] options)
        {
            // The returned label is compared in ExecuteAction. Cancel returns text that matches no
            // option, which only clears the selection.
            var action = await App.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);
            ExecuteAction(action);
        }

        private async Task ShowOptionsBottomSheet(string title, List<BottomSheetItem> items)
        {
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSeletectItem;
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        private void BottomSheetSeletectItem(object sender, ItemTappedEventArgs e)
        {
            // Detaching means each pushed sheet invokes this handler once, and a new sheet
            // subscribes afresh.
            if (_bottomSheet != null)
                _bottomSheet.SeletectItem -= BottomSheetSeletectItem;

            // A null item means the sheet closed without a choice. Clearing SelectedItem lets the
            // same band be tapped again.
            if (e.Item is null)
            {
                SelectedItem = null;
                return;
            }

            ExecuteAction((e.Item as BottomSheetItem).Name);
        }

        /// <summary>
        /// Dispatches by comparing the chosen label with the resource strings, so menu labels must
        /// come from the same resources. Being async void, it catches exceptions and reports them
        /// through Crashes instead of letting them escape.
        /// </summary>
        private async void ExecuteAction(string action)
        {
            try
            {
                if (action == AppResources.ActionSelectionStandard)
                {
                    await App.PushAsync(new SelectStandardsPage(Collection, Collection.SelectedTable, _columns, Collection.SelectedTable.Rows.ToList()));
                }

                else if (action == AppResources.ActionSelectionStandardBand)
                {
                    await App.PushAsync(new SelectStandardBandsPage(Collection, Collection.SelectedTable, _columns, _rows));
                }

                else if (action == AppResources.ActionRemoveStandard)
                {
                    RemoveStandardBand(SelectedItem);
                }

                // Runs after every branch, including a choice that matched nothing.
                SelectedItem = null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void RemoveStandardBand(CalStandardBand calStandardBand)
        {
            // Matches by Identifier rather than by reference.
            var sb = Collection.SelectedTable.StandardBands.FirstOrDefault(csb => csb.Identifier == calStandardBand.Identifier);
            if (sb != null)
                Collection.SelectedTable.StandardBands.Remove(sb);

            Bands.Remove(sb);

            // Edge flags are reassigned only when the removed band held one. For example, removing
            // C from A, B, C leaves B with IsLast set.
            if (sb != null && (sb.IsFirst || sb.IsLast))
            {
                if (Bands.Any())
                {
                    Bands.First().IsFirst = true;
                    Bands.Last().IsLast = true;
                }
            }
        }

        public async Task Refresh()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    Task.Delay(10);
                    // A new collection instance replaces the bound one, and the OnPropertyChanged
                    // call below makes bindings switch to it.
                    Bands = new ObservableRangeCollection<CalStandardBand>();
                    Collection.SelectedTable.StandardBands.ForEach(sb =>
                    {
                        // Stale flags are reset first so only the ends of the rebuilt list carry
                        // them. For example, after an earlier removal of A from A, B, C, B still
                        // has IsFirst set and must keep it, while old flags elsewhere would
                        // otherwise remain.
                        sb.IsFirst = false;
                        sb.IsLast = false;
                    });

                    Bands.AddRange(Collection.SelectedTable.StandardBands, NotifyCollectionChangedAction.Add);

                    // An empty table leaves Bands empty and sets no flags.
                    if (Bands.Any())
                    {
                        Bands.First().IsFirst = true;
                        Bands.Last().IsLast = true;
                    }

                    OnPropertyChanged(nameof(Bands));
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
