/*
 * Backs a multi-tab form that creates or edits one instrument under a service order. The
 * constructor starts a background load of lookup lists (types, models, suppliers, sectors, service
 * orders) from the local SQLite database. That load either builds a new Instrument with a fresh
 * identifier or reloads the stored one with its bands and extra fields. Tab 0 applies choices
 * coming back from SelectItemPage through the navigation parameters, tab 1 shows the bands
 * filtered by SearchText and reordered by drag events, and tab 2 builds the extra-field controls.
 * Band edits stay in two in-memory lists until ExecuteSaveCommand passes its checks and writes
 * everything on one connection; a failed check sends CHANGE_TAB with the tab to show.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Keeps the linker from stripping members that are reached only through data binding or
    /// reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class InstrumentDataViewModel : BaseViewModel, IInitializeTab
    {
        /// <summary>
        /// The lookup lists are replaced wholesale by LoadDataInstrument on a background thread,
        /// and the Select commands and SetValueForType read them. Until that load has run, only
        /// InstrumentModels is non-null, starting as an empty list.
        /// </summary>
        public ObservableCollection<InstrumentType> InstrumentTypes { get; set; }
        public ObservableCollection<InstrumentModel> InstrumentModels { get; set; }
        public ObservableCollection<Supplier> Suppliers { get; set; }
        public ObservableCollection<Sector> Sectors { get; set; }
        public ObservableCollection<CustomerSector> CustomerSectors { get; set; }
        public ObservableCollection<ServiceOrder> ServiceOrders { get; set; }

        /// <summary>
        /// Backing field of the bound list, which holds only the bands currently shown (not removed
        /// and matching the search). The full working list is _instrumentBands.
        /// </summary>
        private ObservableRangeCollection<InstrumentBand> instrumentBands;

        public ObservableRangeCollection<InstrumentBand> InstrumentBands
        {
            get => instrumentBands;
            set => SetProperty(ref instrumentBands, value);
        }

        /// <summary>
        /// Filled from the "ServiceOrder" key (in the constructor, and again by GetParameters) and
        /// read by LoadDataInstrument to preassign a new instrument to that order.
        /// </summary>
        private string ServiceOrderIdentifier { get; set; }
        
        /// <summary>
        /// Static, so it is shared by every instance, and each constructor call overwrites it.
        /// </summary>
        private static INavigationService _navigationService;
        /// <summary>
        /// Message name sent through MessagingCenter; its payload is the index of the tab the view
        /// should switch to.
        /// </summary>
        public const string CHANGE_TAB = "CHANGE_TAB";

        /// <summary>
        /// Kept so BottomSheetSelectedItem can detach its handler from the sheet that raised it.
        /// </summary>
        private BottomSheetView _bottomSheet;
        
        private Instrument _instrument;

        public Instrument Instrument 
        { 
            get 
            {
                return _instrument;
            }
            set 
            {
                SetProperty(ref _instrument, value);
            }
        }

        /// <summary>
        /// Full, ordered working list of bands. It is handed by reference to
        /// InstrumentBandDataPage, and its order becomes RowIndex when saving.
        /// </summary>
        private List<InstrumentBand> _instrumentBands;
        /// <summary>
        /// Bands the user removed, flagged Removed = true. They are written on save so the flag
        /// reaches the database.
        /// </summary>
        private List<InstrumentBand> _removedInstrumentBands;

        private string _code;
        public string Code 
        { 
            get
            {
                return _code;
            }
            set
            {
                SetProperty(ref _code, value);
            }
        }
        
        private InstrumentBand _selectedItem;
        /// <summary>
        /// Setting a non-null band opens the edit/remove menu. The handlers set it back to null
        /// afterwards, which re-enters this setter without reopening the menu.
        /// </summary>
        public InstrumentBand SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                if (value != null)
                {
                    ExecuteOptionsCommand();
                }
            }
        }
        
        private string _searchText;
        /// <summary>
        /// Every change refilters the visible band list immediately.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                SearchExecute(value);
            }
        }
        
        public Command SaveCommand { get; set; }
        public ICommand SelectInstrumentTypeCommand { get; set; }
        public ICommand SelectInstrumentModelCommand { get; set; }
        public ICommand SelectCustomerSectorCommand { get; set; }
        public ICommand SelectSupplierCommand { get; set; }
        public ICommand SelectSectorCommand { get; set; }
        public ICommand SelectServiceOrderCommand { get; set; }
        public ICommand AddBandCommand { get; }
        /// <summary>
        /// Read from Settings once, at construction; ExecuteSaveCommand reads Settings again rather
        /// than this value.
        /// </summary>
        public bool FrequencyRequired { get; set; }

        private bool _isNew;
        public bool IsNew
        {
            get => _isNew;
            set => SetProperty(ref _isNew, value);
        }

        /// <summary>
        /// True when the selected instrument type defines no extra fields; set each time
        /// LoadAdditionalFields runs.
        /// </summary>
        private bool _hasNoAditionalFields;
        public bool HasNoAditionalFields
        {
            get => _hasNoAditionalFields;
            set
            {
                SetProperty(ref _hasNoAditionalFields, value);
            }
        }

        /// <summary>
        /// Container supplied by the view. LoadAdditionalFields clears and refills it, so it must
        /// be assigned before tab 2 is initialized.
        /// </summary>
        public StackLayout StlAdditionalFields { get; set; }

        /// <summary>
        /// Within this class it is only ever set to true; once set, every tab-2 load clears
        /// Instrument.Fields before rebuilding them.
        /// </summary>
        public bool InstrumentTypeChanged { get; set; }
        /// <summary>
        /// Type whose extra fields tab 2 shows. It starts as an empty InstrumentType instance, not
        /// null.
        /// </summary>
        public InstrumentType InstrumentTypeSelected { get; internal set; }

        /// <summary>
        /// Collections and commands are created before LoadDataInstrument, which returns at once.
        /// The instrument may still be the passed-in object, or null, when the constructor
        /// finishes.
        /// </summary>
        public InstrumentDataViewModel(Instrument instrument, INavigationService navigationService)
        {
            InstrumentModels = new ObservableCollection<InstrumentModel>();
            InstrumentTypeSelected = new InstrumentType();
            _navigationService = navigationService;
            
            Instrument = instrument;
            FrequencyRequired = Settings.NeedFrequencyCalibration;
            _instrumentBands = new List<InstrumentBand>();
            _removedInstrumentBands = new List<InstrumentBand>();
            SaveCommand = new Command(ExecuteSaveCommand);
            AddBandCommand = new Command(ExecuteAddBandCommand);
            InstrumentBands = new ObservableRangeCollection<InstrumentBand>();
            SelectInstrumentTypeCommand = new Command(ExecuteSelectInstrumentType);
            SelectInstrumentModelCommand = new Command(ExecuteSelectInstrumentModel);
            SelectCustomerSectorCommand = new Command(ExecuteSelectCustomerSector);
            SelectSupplierCommand = new Command(ExecuteSelectSupplier);
            SelectSectorCommand = new Command(ExecuteSelectSector);
            SelectServiceOrderCommand = new Command(ExecuteSelectServiceOrder);

            ServiceOrderIdentifier = navigationService.GetParameters().ContainsKey("ServiceOrder") ? navigationService.GetParameters()["ServiceOrder"] as string : null;
            LoadDataInstrument();
            HasNoAditionalFields = false;

            MessagingCenter.Subscribe<SupplierDataViewModel, Supplier>(this, SupplierDataViewModel.CHANGE_PICKER, (sender, supplier) => Suppliers.Add(supplier));
            MessagingCenter.Subscribe<InstrumentModelDataViewModel, InstrumentModel>(this, InstrumentModelDataViewModel.CHANGE_PICKER, (sender, model) => InstrumentModels.Add(model));
        }
        
        /// <summary>
        /// Handlers attach to a static event on App.DraggableViewCell, and each call adds another
        /// handler, so every call needs a matching UnsubscribeEvent.
        /// </summary>
        public void SubscribeEvent()
        {
            App.DraggableViewCell.OnDroopedFinish += DroopedItems;
        }

        public void UnsubscribeEvent()
        {
            App.DraggableViewCell.OnDroopedFinish -= DroopedItems;
        }
        
        /// <summary>
        /// e carries the source and target indices within the visible list, and a negative target
        /// means the drop was abandoned. The move runs on the main thread because InstrumentBands
        /// is bound to the UI. The dragged band is then moved next to its target in the working
        /// list, so bands hidden by a search keep their places and the dragged order is what save
        /// numbers. For example, A,B,C dragged from 0 to 2 becomes B,C,A.
        /// </summary>
        private void DroopedItems(object sender, int[] e)
        {
            var from = e[0];
            var to = e[1];

            if (to < 0)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                var band = instrumentBands[from];
                var index = _instrumentBands.IndexOf(instrumentBands[to]);
                instrumentBands.Move(from, to);

                _instrumentBands.Remove(band);
                _instrumentBands.Insert(index, band);

                // Rebuilds the visible list so the IsFirst and IsLast flags follow the new order.
                SearchExecute(SearchText);
            });
        }

        /// <summary>
        /// Tab 0 applies returned selections, tab 1 subscribes to drag events and shows the bands,
        /// and tab 2 builds the extra-field controls for InstrumentTypeSelected.
        /// </summary>
        public async Task InitializeAsync(int tabIndex = 0)
        {
            switch(tabIndex)
            {
                case 0:
                    GetParameters();
                    break;
                case 1:
                    SubscribeEvent();
                    await LoadInstrumentBands();
                    break;
                case 2:
                    LoadAdditionalFields(null);
                    break;
            }
        }

        /// <summary>
        /// Lookups are filtered by the current user's unit, except models, which are all loaded;
        /// the instrument's links are then resolved against these lists by identifier. The task is
        /// started without being awaited, so callers cannot tell when it has finished.
        /// </summary>
        private void LoadDataInstrument()
        {
            Task.Run(() =>
            {
                using (var conn = new Database().GetConnection())
                {
                    InstrumentTypes = new ObservableCollection<InstrumentType>(InstrumentType.GetInstrumentTypes(conn, App.CurrentUser.UnitId, false));
                    InstrumentModels = new ObservableCollection<InstrumentModel>(InstrumentModel.GetAllInstrumentModels(conn));
                    Suppliers = new ObservableCollection<Supplier>(Supplier.GetSuppliers(conn, App.CurrentUser.UnitId));
                    Sectors = new ObservableCollection<Sector>(Sector.GetSectors(conn, App.CurrentUser.UnitId));
                    ServiceOrders = new ObservableCollection<ServiceOrder>(ServiceOrder.GetServiceOrders(conn, App.CurrentUser.UnitId));
                    
                    // A missing instrument, or one with a blank identifier, is treated as new.
                    if ((Instrument == null) || String.IsNullOrWhiteSpace(Instrument.Identifier))
                    {
                        IsNew = true;
                        // A new instrument gets the user's unit, a generated identifier and an
                        // empty Fields list that LoadAdditionalFields can add to.
                        Instrument = new Instrument
                        {
                            UnitId = App.CurrentUser.UnitId,
                            Identifier = Util.GetIdentifier(),
                            Fields = new List<Field>()
                        };

                        // When navigation named a service order, the new instrument is preset to
                        // it, copies that order's customer and loads the customer's sectors.
                        if (!String.IsNullOrWhiteSpace(ServiceOrderIdentifier))
                        {
                            Instrument.ServiceOrderIdentifier = ServiceOrderIdentifier;
                            Instrument.OrderService = ServiceOrders.FirstOrDefault(s => s.Identifier == ServiceOrderIdentifier);
                            if (Instrument.OrderService != null)
                            {
                                Instrument.CustomerIdentifier = Instrument.OrderService.CustomerIdentifier;
                                CustomerSectors = new ObservableCollection<CustomerSector>(CustomerSector.GetCustomerSectors(conn, Instrument.OrderService.Customer.Id));
                            }
                        }

                        // Raised explicitly because assigning nested properties does not go
                        // through the Instrument setter.
                        OnPropertyChanged(nameof(Instrument));

                        return;
                    }

                    IsNew = false;
                    
                    // An existing instrument is reloaded by primary key, replacing the passed
                    // object. Any identifier below with no match in its lookup list leaves that
                    // navigation property null.
                    Instrument = conn.Get<Instrument>(Instrument.Identifier);


                    if (!String.IsNullOrWhiteSpace(Instrument.InstrumentTypeIdentifier))
                    {
                        Instrument.InstrumentType = InstrumentTypes
                            .FirstOrDefault(it => it.Identifier == Instrument.InstrumentTypeIdentifier);
                        InstrumentTypeSelected = Instrument.InstrumentType;
                    }

                    if (!String.IsNullOrWhiteSpace(Instrument.InstrumentModelIdentifier))
                    {
                        Instrument.InstrumentModel = InstrumentModels
                            .FirstOrDefault(im => im.Identifier == Instrument.InstrumentModelIdentifier);
                    }

                    if (!String.IsNullOrWhiteSpace(Instrument.SupplierIdentifier))
                    {
                        Instrument.Supplier = Suppliers
                            .FirstOrDefault(s => s.Identifier == Instrument.SupplierIdentifier);
                    }

                    if (!String.IsNullOrWhiteSpace(Instrument.CurrentSectorIdentifier))
                    {
                        Instrument.CurrentSector = Sectors
                            .FirstOrDefault(s => s.Identifier == Instrument.CurrentSectorIdentifier);
                    }

                    if (!String.IsNullOrWhiteSpace(Instrument.ServiceOrderIdentifier))
                    {
                        Instrument.OrderService = ServiceOrders
                            .FirstOrDefault(s => s.Identifier == Instrument.ServiceOrderIdentifier);
                    }

                    // Customer sectors are loaded here because resolving CustomerSector further
                    // down reads this list.
                    if (Instrument.OrderService != null)
                    {
                        CustomerSectors = new ObservableCollection<CustomerSector>(
                            CustomerSector.GetCustomerSectors(conn, Instrument.OrderService.Customer.Id));
                    }

                    // Bands go only into the working list here; they appear once tab 1 runs
                    // SearchExecute.
                    _instrumentBands = Instrument.GetBands(conn, Instrument.Identifier);

                    if (!String.IsNullOrWhiteSpace(Instrument.CustomerSectorIdentifier))
                    {
                        Instrument.CustomerSector = CustomerSectors
                            .FirstOrDefault(cs => cs.Identifier == Instrument.CustomerSectorIdentifier);
                    }
                    
                    // Stored field values are loaded here; their AditionalField definitions are
                    // attached later by LoadAdditionalFields.
                    Instrument.Fields = Field.GetFields(conn, Instrument.Identifier);
                    
                    OnPropertyChanged(nameof(Instrument));
                }
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Runs on tab 0 initialization, which is when a selection comes back from SelectItemPage.
        /// Missing keys yield null. The parameters are cleared afterwards so the same selection is
        /// not applied again on the next visit.
        /// </summary>
        private void GetParameters()
        {
            var navigationData = _navigationService.GetParameters();

            string id = navigationData.ContainsKey("SelectedItemId") ? navigationData["SelectedItemId"] as string : null;
            string optionsType = navigationData.ContainsKey("OptionsType") ? navigationData["OptionsType"] as string : null;
            ServiceOrderIdentifier = navigationData.ContainsKey("ServiceOrder") ? navigationData["ServiceOrder"] as string : null;

            if (!String.IsNullOrWhiteSpace(optionsType) && !String.IsNullOrWhiteSpace(id))
            {
                SetValueForType(optionsType, id);
            }
            
            _navigationService.SetParameters(null);
        }

        /// <summary>
        /// The optionsType strings must match those sent by the Select commands, including the
        /// plural "CustomerSectors". Each case sets both the identifier and the resolved object. An
        /// identifier with no match still gets stored while the object becomes null.
        /// </summary>
        private void SetValueForType(string optionsType, string selectedItemId)
        {
            switch (optionsType)
            {
                case "ServiceOrder":
                    Instrument.ServiceOrderIdentifier = selectedItemId;
                    Instrument.OrderService = selectedItemId != null ? ServiceOrders.FirstOrDefault(so => so.Identifier == selectedItemId) : null;
                    // Choosing an order copies its customer and reloads that customer's sectors.
                    // A customer sector that is not among them is cleared.
                    if (Instrument.OrderService != null)
                    {
                        Instrument.CustomerIdentifier = Instrument.OrderService.CustomerIdentifier;
                        using (var conn = new Database().GetConnection())
                        {
                            CustomerSectors = new ObservableCollection<CustomerSector>(
                                CustomerSector.GetCustomerSectors(conn, Instrument.OrderService.Customer.Id));
                        }

                        if (CustomerSectors == null || !CustomerSectors.Any(cs => cs.Identifier == Instrument.CustomerSectorIdentifier))
                        {
                            Instrument.CustomerSector = null;
                            Instrument.CustomerSectorIdentifier = null;
                        }
                    }
                    break;
                case "Sector":
                    Instrument.CurrentSectorIdentifier = selectedItemId;
                    Instrument.CurrentSector = selectedItemId != null ? Sectors.FirstOrDefault(so => so.Identifier == selectedItemId) : null;
                    break;
                case "CustomerSectors":
                    Instrument.CustomerSectorIdentifier = selectedItemId;
                    Instrument.CustomerSector = selectedItemId != null ? CustomerSectors.FirstOrDefault(so => so.Identifier == selectedItemId) : null;
                    break;
                case "Supplier":
                    Instrument.SupplierIdentifier = selectedItemId;
                    Instrument.Supplier = selectedItemId != null ? Suppliers.FirstOrDefault(so => so.Identifier == selectedItemId) : null;
                    break;
                case "InstrumentModel":
                    Instrument.InstrumentModelIdentifier = selectedItemId;
                    Instrument.InstrumentModel = selectedItemId != null ? InstrumentModels.FirstOrDefault(so => so.Identifier == selectedItemId) : null;

                    break;
                // A type change updates InstrumentTypeSelected so tab 2 builds that type's fields,
                // and runs ValidateModel to drop a model of another type.
                case "InstrumentType":
                    Instrument.InstrumentTypeIdentifier = selectedItemId;
                    Instrument.InstrumentType = selectedItemId != null ? InstrumentTypes.FirstOrDefault(so => so.Identifier == selectedItemId) : null;
                    InstrumentTypeSelected = Instrument.InstrumentType;
                    
                    ValidateModel();
                    break;
            }
        }

        /// <summary>
        /// Only new instruments may change service order. Like the other Select commands but those
        /// of supplier and model, it pushes SelectItemPage with the current id, the options type
        /// and the list to choose from; the choice returns through GetParameters.
        /// </summary>
        private async void ExecuteSelectServiceOrder()
        {
            if (!_isNew)
                return;

            var parameters = new Dictionary<string, object>
            {
                { "SelectedItemId", Instrument.ServiceOrderIdentifier },
                { "OptionsType", "ServiceOrder" },
                { "ListItems", ServiceOrders }
            };
            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        private async void ExecuteSelectSector()
        {
            var parameters = new Dictionary<string, object>
            {
                { "SelectedItemId", Instrument.CurrentSectorIdentifier },
                { "OptionsType", "Sector" },
                { "ListItems", Sectors }
            };
            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        /// <summary>
        /// Picking a customer sector requires a service order first and a non-empty sector list;
        /// otherwise an alert explains why.
        /// </summary>
        private async void ExecuteSelectCustomerSector()
        {
            if (Instrument == null || String.IsNullOrWhiteSpace(Instrument.ServiceOrderIdentifier))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention,
                    AppResources.SelectCustomerSectorWarning, AppResources.Ok);
                return;
            }

            if (CustomerSectors == null || !CustomerSectors.Any())
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention,
                    AppResources.NoCustomerSector, AppResources.Ok);
                return;
            }

            var parameters = new Dictionary<string, object>
            {
                { "SelectedItemId", Instrument.CustomerSectorIdentifier },
                { "OptionsType", "CustomerSectors" },
                { "ListItems", CustomerSectors }
            };
            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        /// <summary>
        /// Suppliers and models are picked in a SearchPicker, whose New label registers a new one
        /// (SupplierDataPage, InstrumentModelDataPage for the instrument's type); the new one joins
        /// the list through CHANGE_PICKER.
        /// </summary>
        private async void ExecuteSelectSupplier()
        {
            var picker = new SearchPicker(new ObservableCollection<PopupItem>(Suppliers.Select(s => new PopupItem { Text = s.Name, Identifier = s.Identifier })), true, typeof(Supplier));
            picker.SelectionChanged += (item, e) => SetValueForType("Supplier", (item as PopupItem).Identifier);
            await Application.Current.MainPage.Navigation.PushPopupAsync(picker);
        }

        /// <summary>
        /// Nothing happens until a type is chosen, and only that type's models are offered. For
        /// example, with type "T1" selected, only models whose InstrumentTypeIdentifier is "T1"
        /// appear.
        /// </summary>
        private async void ExecuteSelectInstrumentModel()
        {
            if (String.IsNullOrWhiteSpace(Instrument.InstrumentTypeIdentifier))
                return;

            var models = InstrumentModels.Where(im => im.InstrumentTypeIdentifier == Instrument.InstrumentTypeIdentifier);
            var picker = new SearchPicker(new ObservableCollection<PopupItem>(models.Select(m => new PopupItem { Text = m.Name, Identifier = m.Identifier })), true, typeof(InstrumentModel), Instrument.InstrumentType);
            picker.SelectionChanged += (item, e) => SetValueForType("InstrumentModel", (item as PopupItem).Identifier);
            await Application.Current.MainPage.Navigation.PushPopupAsync(picker);
        }
        
        private async void ExecuteSelectInstrumentType()
        {
            var parameters = new Dictionary<string, object>
            {
                { "SelectedItemId", Instrument.InstrumentTypeIdentifier },
                { "OptionsType", "InstrumentType" },
                { "ListItems", InstrumentTypes }
            };
            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        /// <summary>
        /// The model is kept only when a type is set and the model is null or belongs to that type.
        /// For example, changing the type from A to B while a model of A is set clears the model,
        /// and so does clearing the type.
        /// </summary>
        private void ValidateModel()
        {
            if (!String.IsNullOrWhiteSpace(Instrument.InstrumentTypeIdentifier))
            {
                if(Instrument.InstrumentModel == null || Instrument.InstrumentModel.InstrumentTypeIdentifier == Instrument.InstrumentTypeIdentifier)
                    return;
            }
            Instrument.InstrumentModelIdentifier = null;
            Instrument.InstrumentModel = null;
        }

        /// <summary>
        /// IsBusy brackets the rebuild of the band list, which runs on the main thread.
        /// </summary>
        private async Task LoadInstrumentBands()
        {
            IsBusy = true;
            await Device.InvokeOnMainThreadAsync(() =>
            {
                SearchExecute("");
            });
            IsBusy = false;
        }

        /// <summary>
        /// Case-insensitive substring search over Name, RangeText and PrecisionText of bands not
        /// flagged Removed. If the working list has no such bands, or a search matches nothing,
        /// the visible list is left empty.
        /// </summary>
        private void SearchExecute(string search)
        {
            List<InstrumentBand> allItens = _instrumentBands.Where(i => !i.Removed).ToList();
            InstrumentBands.Clear();
            if (!allItens.Any())
                return;

            List<InstrumentBand> searchItems;
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                searchItems = allItens.Where(t => t.Name.ToLower().Contains(search) || 
                                                  t.RangeText.ToLower().Contains(search) ||
                                                  t.PrecisionText.ToLower().Contains(search)).ToList();
            }
            else
            {
                searchItems = allItens;
            }

            if (!searchItems.Any())
                return;

            // Only the first and last shown items are flagged. For example, matches B,D give
            // B.IsFirst and D.IsLast, and a single match gets both flags.
            searchItems.ForEach(item => {
                item.IsLast = false;
                item.IsFirst = false;
            });
            searchItems.First().IsFirst = true;
            searchItems.Last().IsLast = true;

            // Adds the whole range with one Add notification rather than one notification per
            // item.
            InstrumentBands.AddRange(searchItems, NotifyCollectionChangedAction.Add);

            OnPropertyChanged(nameof(InstrumentBands));
        }
        
        /// <summary>
        /// Android shows a popup bottom sheet with icons, and other platforms show the native
        /// action sheet; both pass the chosen text to ExecuteAction.
        /// </summary>
        private void ExecuteOptionsCommand()
        {
            if (Device.RuntimePlatform == "Android")
            {
                List<BottomSheetItem> options = new List<BottomSheetItem>
                {
                    new BottomSheetItem { Icon="pencil", Name = AppResources.ActionEditBand },
                    new BottomSheetItem { Icon="delete", Name = AppResources.ActionRemoveBand },
                };
                ShowOptionsBottomSheet(options, SelectedItem.Name);
            }
            else
            {
                ShowOptionsActionSheet(new[] { AppResources.ActionEditBand, AppResources.ActionRemoveBand }, SelectedItem.Name);
            }
        }
        
        /// <summary>
        /// The band page is given the working list object itself together with a new, empty band.
        /// </summary>
        private async void ExecuteAddBandCommand()
        {
            await App.PushAsync(
                    new Views.InstrumentData.InstrumentBandDataPage(_instrumentBands, new InstrumentBand()));
        }
        
        /// <summary>
        /// Selection is cleared once the push returns, so the same row can be tapped again.
        /// </summary>
        private async void ExecuteEditBandCommand()
        {
            await App.PushAsync(
                    new Views.InstrumentData.InstrumentBandDataPage(_instrumentBands, SelectedItem));

            SelectedItem = null;
        }

        /// <summary>
        /// On confirmation the band is flagged and moved from the working list to the removed list
        /// so that save persists the flag. The visible list is rebuilt and the selection cleared
        /// whatever the answer.
        /// </summary>
        private async void ExecuteRemoveBandCommand()
        {
            if (await Application.Current.MainPage.DisplayAlert(AppResources.Attention,
                string.Format(AppResources.RemoveBand, SelectedItem.NameFormated), AppResources.Remove, AppResources.Cancel))
            {
                SelectedItem.Removed = true;
                _instrumentBands.Remove(SelectedItem);
                _removedInstrumentBands.Add(SelectedItem);
            }

            SearchExecute("");

            SelectedItem = null;
        }
        
        /// <summary>
        /// Checks run in order and the first failure shows an alert, which is not awaited, then
        /// switches to tab 0 for header data or tab 2 for extra fields. The OrderService check must
        /// come before ValidateCode, which reads the order's customer.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            if (String.IsNullOrWhiteSpace(Instrument.Code))
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CodeCannotBeEmpty, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            if(Instrument.OrderService == null)
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceOrderNeeded, "OK");
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            if (ValidateCode(Instrument.OrderService.CustomerIdentifier) == false)
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.InvalidCode, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }
            
            if (Instrument.CurrentSector == null)
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.WarningSector, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            if (Instrument.InstrumentType == null)
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.WarningInstrumentType, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }
            
            // A negative frequency is always rejected. Zero is rejected only when the setting
            // demands a frequency, so 0 months passes when NeedFrequencyCalibration is off.
            if (Instrument.CalibrationFrequencyMonths < 0)
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.FrequencyInvalid, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }

            if (Settings.NeedFrequencyCalibration && Instrument.CalibrationFrequencyMonths <= 0)
            {
                _ = Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.FrequencyRequired, AppResources.Ok);
                MessagingCenter.Send(this, CHANGE_TAB, 0);
                return;
            }
            
            // Runs only when fields exist. ValidateAdditionalFields also sets each required
            // field's IsEmpty flag.
            if (Instrument.Fields != null && Instrument.Fields.Any() && ValidateAdditionalFields() == false)
            {
                MessagingCenter.Send(this, CHANGE_TAB, 2);
                return;
            }

            using (var conn = new Database().GetConnection())
            {
                // Marks the record as changed locally before it is written.
                Instrument.IsChanged = true;
                conn.InsertOrReplace(Instrument);

                if (_removedInstrumentBands.Any())
                {
                    _removedInstrumentBands.ForEach(rm =>
                    {
                        conn.InsertOrReplace(rm);
                    });
                }

                // RowIndex is renumbered 0..n-1 from the current list order, so dragged order
                // persists, and each band is linked to this instrument.
                if (_instrumentBands.Any())
                {
                    var index = 0;
                    _instrumentBands.ForEach(band =>
                    {
                        band.RowIndex = index;
                        band.InstrumentIdentifier = Instrument.Identifier;
                        conn.InsertOrReplace(band);
                        index++;
                    });
                }

                // All field rows of the instrument are deleted, and the current Fields are
                // inserted again further down. This replaces the stored set instead of diffing it,
                // so fields dropped on a type change disappear.
                conn.Execute("delete from fields where FkIdentifier=?", Instrument.Identifier);

                // Recounts the order's non-sample, non-removed instruments after the insert above,
                // so the count includes this instrument.
                var serviceOrder = conn.Table<ServiceOrder>().FirstOrDefault(so => so.Identifier == Instrument.ServiceOrderIdentifier);
                int totalInstruments = conn.Table<Instrument>().Count(i => i.ServiceOrderIdentifier == serviceOrder.Identifier && !i.IsSample && !i.Removed);
                serviceOrder.TotalInstruments = totalInstruments;
                conn.Update(serviceOrder);

                conn.InsertAll(Instrument.Fields, true);
            }
            
            if(IsNew)
                Util.TrackEvent("INSTRUMENT-BY-USER-UNIT");

            App.PopAsync();
        }

        /// <summary>
        /// Returns true when no other non-removed instrument of the same customer has the same
        /// code, ignoring case. The instrument's own identifier is excluded so re-saving it does
        /// not collide. For example, "ab-1" against an existing "AB-1" of the same customer returns
        /// false.
        /// </summary>
        private bool ValidateCode(string customerIdentifier)
        {
            List<Instrument> sameCodeInstruments;
            using (var conn = new Database().GetConnection())
            {
                sameCodeInstruments = conn.Table<Instrument>()
                    .Where(i => i.Code.ToLower() == Instrument.Code.ToLower() && i.CustomerIdentifier == customerIdentifier && !i.Removed && i.Identifier != Instrument.Identifier).ToList();
            }

            return (sameCodeInstruments.Count <= 0);
        }

        /// <summary>
        /// If any field lacks its definition, as happens when tab 2 was never built, the check
        /// returns true without testing anything. Otherwise each required field's IsEmpty is set by
        /// its type's rule, and the result is false if any of them is empty.
        /// </summary>
        private bool ValidateAdditionalFields()
        {
            if(Instrument.Fields.Any(f => f.AditionalField == null))
                return true;

            List<Field> requiredFields = Instrument.Fields.Where(f => f.AditionalField.IsRequired).ToList();
            if (requiredFields.Count == 0)
                return true;

            foreach (var field in requiredFields)
            {
                //The angle needs to be different from null because 0 is valid value and is considered empty
                if (field.AditionalField.FieldType == EFieldType.Angle)
                    field.IsEmpty = field.ValueAngle == null;
                else if (field.AditionalField.FieldType == EFieldType.Date)
                    field.IsEmpty = field.ValueDate == null;
                else if (field.AditionalField.FieldType == EFieldType.List)
                    field.IsEmpty = string.IsNullOrWhiteSpace(field.ValueItem) || field.ValueItem == AppResources.NoItemSelected;
                else if (field.AditionalField.FieldType == EFieldType.Numeric)
                    field.IsEmpty = field.ValueNumeric is null;
                else
                    field.IsEmpty = string.IsNullOrWhiteSpace(field.ValueText);
            }

            return (requiredFields.Any(f => f.IsEmpty) == false);
        }

        /// <summary>
        /// A null argument falls back to InstrumentTypeSelected; if there is still no type, nothing
        /// is built. A type differing from the instrument's stored type sets the changed flag.
        /// </summary>
        private void LoadAdditionalFields(InstrumentType instrumentType)
        {
            if (instrumentType == null)
            {
                instrumentType = InstrumentTypeSelected;
            }
            
            if (instrumentType == null)
                return;
            
            if (InstrumentTypeChanged == false && instrumentType.Identifier != Instrument.InstrumentTypeIdentifier)
                InstrumentTypeChanged = true;

            if (InstrumentTypeChanged)
                Instrument.Fields.Clear();

            // Controls are rebuilt from scratch on every tab-2 visit.
            StlAdditionalFields.Children.Clear();

            List<AditionalField> fields;
            using (var conn = new Database().GetConnection())
            {
                fields = AditionalField.GetAditionalFields(conn, instrumentType.Identifier);
            }

            HasNoAditionalFields = fields.Count == 0;
            // Fields that the shown type does not define, left from a type chosen before, are
            // dropped so they are neither validated nor saved.
            Instrument.Fields.RemoveAll(f => !fields.Any(af => af.Identifier == f.AditionalFieldIdentifier));
            
            // Definitions are processed in Sequence order. An existing field is reused so its
            // saved value is shown, and a missing one is created from its definition and linked
            // through FkIdentifier. Each field gets a title label, a control for its type and, if
            // required, a required marker; a type outside the five listed gets only the title.
            foreach(var additionalField in fields.OrderBy(af => af.Sequence))
            {
                var field = Instrument.Fields.FirstOrDefault(f => f.AditionalFieldIdentifier == additionalField.Identifier);
                if (field == null)
                {
                    field = additionalField.GetField();
                    field.FkIdentifier = Instrument.Identifier;
                    Instrument.Fields.Add(field);
                }
                field.AditionalField = additionalField;
                
                StlAdditionalFields.Children.Add(new Label { Text = field.AditionalField.Name, Style = (Style)Application.Current.Resources["LabelSubtitle"] });
                
                switch (field.AditionalField.FieldType)
                {
                    case EFieldType.Numeric:
                        StlAdditionalFields.Children.Add(FieldsManager.CreateNumericField(field));
                        break;
                    case EFieldType.Angle:
                        StlAdditionalFields.Children.Add(FieldsManager.CreateAngleField(field));
                        break;
                    case EFieldType.Text:
                        StlAdditionalFields.Children.Add(FieldsManager.CreateTextField(field));
                        break;
                    case EFieldType.Date:
                        StlAdditionalFields.Children.Add(FieldsManager.CreateDateField(field));
                        break;
                    case EFieldType.List:
                        StlAdditionalFields.Children.Add(FieldsManager.CreateListField(field));
                        break;
                }

                if (field.AditionalField.IsRequired)
                {
                    StlAdditionalFields.Children.Add(FieldsManager.CreateLabelIsRequired(field));
                }
            }
        }
        
        /// <summary>
        /// The sheet returns the chosen text or the cancel text; anything other than edit or remove
        /// clears the selection in ExecuteAction.
        /// </summary>
        private async void ShowOptionsActionSheet(string[] options, string title)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);
            ExecuteAction(action);
        }

        /// <summary>
        /// A handler is attached for each popup and detaches itself on the first tap.
        /// </summary>
        private async void ShowOptionsBottomSheet(List<BottomSheetItem> items, string title)
        {
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSelectedItem;
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        /// <summary>
        /// Detaching first keeps a later sheet from firing this handler twice. A null item returns
        /// without clearing the selection.
        /// </summary>
        private void BottomSheetSelectedItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
                _bottomSheet.SeletectItem -= BottomSheetSelectedItem;
            
            if (e.Item == null)
                return;
            
            var option = e.Item as BottomSheetItem;
            
            ExecuteAction(option?.Name);
        }

        /// <summary>
        /// Dispatches on the localized text, compared against the same AppResources strings that
        /// were offered.
        /// </summary>
        private void ExecuteAction(string action)
        {
            if (action == AppResources.ActionEditBand)
            {
                ExecuteEditBandCommand();
            }
            else if (action == AppResources.ActionRemoveBand)
            {
                ExecuteRemoveBandCommand();
            }
            else
            {
                SelectedItem = null;
            }
        }
    }
}
