/*
 * Shows a searchable list of options for a generic picker and returns the chosen one. LoadItems
 * reads the navigation parameters on the main thread, turns each incoming object into an
 * ItemOption according to the OptionsType string, sets the title, fills Items through
 * SearchExecute and preselects the option whose Identifier was passed in. Picking writes
 * OptionsType and SelectedItemId back into the same parameter dictionary and pops the page with
 * it. The navigation service and the master option list are static, so every instance shares them
 * and the latest assignment is the one used.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    public class SelectItemViewModel : BaseViewModel, IInitialize
    {
        static INavigationService _navigationService;
        public ObservableCollection<ItemOption> Items { get; set; }
        public ItemOption SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public string Alert
        {
            get => _alert;
            set => SetProperty(ref _alert, value);
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                SearchExecute(value);
            }
        }
        private string OptionType { get; set; }
        /// <summary>
        /// Master list that searches filter; rebuilt from scratch on each load.
        /// </summary>
        private static List<ItemOption> _items { get; set; }
        private ItemOption _selectedItem;
        private string _title;
        private string _alert;
        private string _searchText;

        public ICommand SelectCommand { get; set; }
        public ICommand RefreshCommand { get; set; }

        public SelectItemViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            Items = new ObservableCollection<ItemOption>();
            SelectCommand = new Command(ExecuteSelectCommand);
            RefreshCommand = new Command(ExecuteRefresh);
        }

        private void ExecuteRefresh()
        {
            // Only clears IsBusy; it does not reload or refilter the options.
            IsBusy = false;
        }

        public async Task InitializeAsync()
        {
            await LoadItems();
        }

        private async Task LoadItems()
        {
            IsBusy = true;
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                var parameters = _navigationService.GetParameters();
                // A missing key gives null, and a value of the wrong type also gives null through
                // as.
                var selectedItemId = parameters.ContainsKey("SelectedItemId") ? parameters["SelectedItemId"] as string : null;
                OptionType = parameters.ContainsKey("OptionsType") ? parameters["OptionsType"] as string : null;
                var items = parameters.ContainsKey("ListItems") ? parameters["ListItems"] as IEnumerable<object> : null;
                Alert = parameters.ContainsKey("AlertPicker") ? parameters["AlertPicker"] as string : null;

                _items = new List<ItemOption>();

                SetTitle();

                if (items is not null && items.Any())
                {
                    // An object is converted only when its runtime type matches OptionType;
                    // others, and any unknown OptionType, are skipped and can leave the list
                    // empty. Service orders carry the customer name as description, instrument
                    // types their description, measurement units their decoded abbreviation, the
                    // rest an empty string.
                    items.ToList().ForEach(item =>
                    {
                        switch (OptionType)
                        {
                            case "ServiceOrder":
                                if (item is ServiceOrder so) _items.Add(ItemOption.SetItem(so.Identifier, so.CodeFormated, so.Customer?.Name));
                                break;
                            case "Sector":
                                if (item is Sector se) _items.Add(ItemOption.SetItem(se.Identifier, se.Name, ""));
                                break;
                            case "CustomerSectors":
                                if (item is CustomerSector cs) _items.Add(ItemOption.SetItem(cs.Identifier, cs.Name, ""));
                                break;
                            case "Supplier":
                                if (item is Supplier sp) _items.Add(ItemOption.SetItem(sp.Identifier, sp.Name, ""));
                                break;
                            case "InstrumentModel":
                                if (item is InstrumentModel im) _items.Add(ItemOption.SetItem(im.Identifier, im.Name, ""));
                                break;
                            case "InstrumentType":
                                if (item is InstrumentType it) _items.Add(ItemOption.SetItem(it.Identifier, it.Name, it.Description));
                                break;
                            case "MeasuresUnits":
                                if (item is MeasurementUnit mu) _items.Add(ItemOption.SetItem(mu.Identifier, mu.Name, mu.Abbreviation.Decode()));
                                break;
                            case "Customer":
                                if (item is Customer c) _items.Add(ItemOption.SetItem(c.Identifier, c.Name, ""));
                                break;
                        }
                    });
                }
                // An empty search shows every option in the order received.
                SearchExecute("");
                // Waits 50 ms after Items is replaced before setting the preselection, which is
                // looked up in the master list by Identifier and stays null when no option has it.
                await Task.Delay(50);
                if (!string.IsNullOrWhiteSpace(selectedItemId))
                {
                    SelectedItem = _items.FirstOrDefault(item => item.Identifier == selectedItemId);
                }
            });
        }

        private void SetTitle()
        {
            // An unknown OptionType leaves the current Title unchanged.
            Title = OptionType switch
            {
                "ServiceOrder" => AppResources.ServiceOrder,
                "Sector" => AppResources.Sector,
                "Supplier" => AppResources.Supplier,
                "InstrumentModel" => AppResources.InstrumentModel,
                "CustomerSectors" => AppResources.CustomerSector,
                "InstrumentType" => AppResources.InstrumentType,
                "MeasuresUnits" => AppResources.MeasurementUnit,
                "Customer" => AppResources.Customer,
                _ => Title
            };
        }

        private void SearchExecute(string search)
        {
            // With no options at all, Items is left untouched.
            if (!_items.Any())
            {
                IsBusy = false;
                return;
            }

            List<ItemOption> searchResult;
            IsBusy = true;
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                // Case-insensitive; matches on the title or, when present, the description.
                searchResult = _items.Where(t => t.Title.ToLower().Contains(search)
                                                 || (t.Description?.ToLower().Contains(search) ?? false)).ToList();
            }
            else
            {
                searchResult = _items;
            }
            Items.Clear();

            // When nothing matches, Items is emptied in place and no new collection is assigned;
            // otherwise the results get fresh end flags and replace Items, and a single match is
            // both first and last.
            if (!searchResult.Any())
            {
                IsBusy = false;
                return;
            }

            searchResult.ForEach(item =>
            {
                item.IsLast = false;
                item.IsFirst = false;
            });
            searchResult.First().IsFirst = true;
            searchResult.Last().IsLast = true;

            Items = new ObservableCollection<ItemOption>(searchResult);
            OnPropertyChanged(nameof(Items));
            IsBusy = false;
        }

        private async void ExecuteSelectCommand() => await SelectCommandAsync();

        private async Task SelectCommandAsync()
        {
            var parameters = _navigationService.GetParameters();
            // The dictionary read at load time is returned, so the caller gets its original
            // entries plus these two; SelectedItemId is null when nothing is selected.
            parameters["OptionsType"] = OptionType;
            parameters["SelectedItemId"] = SelectedItem?.Identifier;
            await _navigationService.PopAsync(parameters);
        }
    }
}
