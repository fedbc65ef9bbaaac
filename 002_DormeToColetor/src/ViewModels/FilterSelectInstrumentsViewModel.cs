/*
 * Backs a screen that filters instruments by customer and instrument type, each chosen on a
 * separate SelectItemPage. InitializeAsync loads the unit's customers and instrument types once,
 * then resolves both selections from the navigation service's parameters dictionary. The select
 * commands write their picker request into that same dictionary and push SelectItemPage. The
 * "OptionsType" and "SelectedItemId" entries therefore stay in it and tell the next resolve which
 * picker answered. Applying also writes into that dictionary and pops with it, so entries set by
 * earlier steps travel back to the caller as well.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    public class FilterSelectInstrumentsViewModel : BaseViewModel, IInitialize
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Set once data has loaded, so later InitializeAsync calls reuse the lists without
        /// querying again.
        /// </summary>
        private bool _loaded;
        private Customer _selectedCustomer;
        private InstrumentType _selectedInstrumentType;

        /// <summary>
        /// Plain lists that LoadData replaces wholesale; no change notification is raised for them.
        /// </summary>
        public List<Customer> Customers { get; set; }
        public List<InstrumentType> InstrumentTypes { get; set; }

        public Customer SelectedCustomer
        {
            get => _selectedCustomer;
            set => SetProperty(ref _selectedCustomer, value);
        }

        public InstrumentType SelectedInstrumentType
        {
            get => _selectedInstrumentType;
            set => SetProperty(ref _selectedInstrumentType, value);
        }

        public ICommand ApplyFilterCommand { get; private set; }
        public ICommand ClearFiltersCommand { get; private set; }

        public ICommand SelectCustomerCommand { get; private set; }
        public ICommand SelectInstrumentTypeCommand { get; private set; }

        public FilterSelectInstrumentsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            Customers = new List<Customer>();
            InstrumentTypes = new List<InstrumentType>();
            // Placeholder selections that have only the NoneSelected name and no Identifier.
            SelectedCustomer = new Customer { Name = AppResources.NoneSelected };
            SelectedInstrumentType = new InstrumentType { Name = AppResources.NoneSelected };

            ApplyFilterCommand = new Command(ExecuteApplyFilterCommand);
            ClearFiltersCommand = new Command(ExecuteClearFiltersCommand);
            SelectCustomerCommand = new Command(ExecuteSelectCustomerCommand);
            SelectInstrumentTypeCommand = new Command(ExecuteSelectInstrumentTypeCommand);
        }

        public async Task InitializeAsync()
        {
            IsBusy = true;

            await LoadData();
            SetSelectedFilters();

            IsBusy = false;
        }

        private async Task LoadData()
        {
            if (_loaded) return;

            // Queries run on a worker thread, and both lists are replaced from there.
            await Task.Run(() =>
            {
                var user = App.CurrentUser;
                using (var conn = new Database().GetConnection())
                {
                    Customers = Customer.GetCustomers(conn, user.UnitId);
                    InstrumentTypes = InstrumentType.GetInstrumentTypes(conn, user.UnitId, false);
                }
            });

            _loaded = true;
        }

        async void ExecuteApplyFilterCommand()
        {
            var parameters = _navigationService.GetParameters();

            // The customer is sent as it is, even the placeholder, while an instrument type with
            // no Identifier is sent as null.
            parameters[nameof(SelectedCustomer)] = SelectedCustomer;
            parameters[nameof(SelectedInstrumentType)] = !string.IsNullOrWhiteSpace(SelectedInstrumentType.Identifier) ? SelectedInstrumentType : null;

            await _navigationService.PopAsync(parameters);
        }

        void ExecuteClearFiltersCommand()
        {
            // Only the instrument type is reset; the customer selection is kept.
            SelectedInstrumentType = new InstrumentType { Name = AppResources.NoneSelected };
        }

        async void ExecuteSelectCustomerCommand()
        {
            await SelectCustomerAsync();
        }

        async void ExecuteSelectInstrumentTypeCommand()
        {
            await SelectInstrumentTypeAsync();
        }

        void SetSelectedFilters()
        {
            var parameters = _navigationService.GetParameters();

            // Customer first, then type. Each resolver falls back to the current selection when no
            // identifier applies.
            SelectedCustomer = GetSelectedCustomer(parameters);
            SelectedInstrumentType = GetInstrumentType(parameters);
        }

        Customer GetSelectedCustomer(Dictionary<string, object> parameters)
        {
            string identifier = null;

            // An "OptionsType" entry naming Customer means SelectItemPage is returning, so its
            // "SelectedItemId" wins over the earlier selection; the caller's selection is read only
            // before either picker has answered.
            if (parameters.ContainsKey("OptionsType") && parameters["OptionsType"].ToString() == nameof(Customer))
                identifier = parameters["SelectedItemId"]?.ToString();
            else if (!parameters.ContainsKey("OptionsType"))
                identifier = parameters.ContainsKey(nameof(SelectedCustomer)) ? (parameters[nameof(SelectedCustomer)] as Customer)?.Identifier : null;

            // An identifier not among the loaded customers gives null, not the placeholder.
            if (!string.IsNullOrWhiteSpace(identifier))
                return Customers.FirstOrDefault(so => so.Identifier == identifier);
            // No identifier applies, for example when the instrument type picker answered, so the
            // current customer is kept.
            if (SelectedCustomer != null)
                return SelectedCustomer;

            return new Customer { Name = AppResources.NoneSelected };
        }

        InstrumentType GetInstrumentType(Dictionary<string, object> parameters)
        {
            string identifier = null;

            // Mirrors GetSelectedCustomer: only an answer from the instrument type picker, or no
            // picker answer at all, supplies an identifier.
            if (parameters.ContainsKey("OptionsType") && parameters["OptionsType"].ToString() == nameof(InstrumentType))
                identifier = parameters["SelectedItemId"]?.ToString();
            else if (!parameters.ContainsKey("OptionsType"))
                identifier = parameters.ContainsKey(nameof(SelectedInstrumentType)) ? (parameters[nameof(SelectedInstrumentType)] as InstrumentType)?.Identifier : null;

            if (!string.IsNullOrWhiteSpace(identifier))
                return InstrumentTypes.FirstOrDefault(so => so.Identifier == identifier);
            if (SelectedInstrumentType != null)
                return SelectedInstrumentType;

            return new InstrumentType { Name = AppResources.NoneSelected };
        }

        async Task SelectCustomerAsync()
        {
            var parameters = _navigationService.GetParameters();

            // SelectedItemId tells the picker what to preselect, and on return holds the chosen
            // item. With no selection, null is sent.
            parameters["SelectedItemId"] = SelectedCustomer?.Identifier;
            parameters["OptionsType"] = nameof(Customer);
            // The picker receives the loaded list itself, not a copy.
            parameters["ListItems"] = Customers;
            parameters["AlertPicker"] = AppResources.ClientAlert;

            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        async Task SelectInstrumentTypeAsync()
        {
            var parameters = _navigationService.GetParameters();

            parameters["SelectedItemId"] = SelectedInstrumentType?.Identifier;
            parameters["OptionsType"] = nameof(InstrumentType);
            parameters["ListItems"] = InstrumentTypes;
            // Set to null so a customer alert left in the shared dictionary is not reused for the
            // instrument type picker.
            parameters["AlertPicker"] = null;

            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }
    }
}
