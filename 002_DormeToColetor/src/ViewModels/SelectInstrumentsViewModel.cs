/*
 * Lets the user pick a customer's instruments for import. InitializeAsync consumes the navigation
 * parameters (customer, service order, instrument type), fetches that customer's instruments from
 * the remote API, sorts them and publishes them as VisibleInstruments; SearchExecute then filters
 * the master Instruments list as SearchText changes. SelectedItems survives reloads and searches
 * because SetSelectedInstruments rebinds it to the current instances after each. The filter and
 * download commands push other pages, passing the current context under the same keys
 * GetParameters reads.
 */
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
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
    public class SelectInstrumentsViewModel : BaseViewModel, IInitialize
    {
        /// <summary>
        /// Master list from the last load; searches filter this list and never call the API.
        /// </summary>
        public List<Instrument> Instruments { get; set; }
        public ObservableCollection<Instrument> VisibleInstruments { get; set; }
        public ObservableCollection<object> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public Customer Customer
        {
            get => _customer;
            set => SetProperty(ref _customer, value);
        }
        public ServiceOrder ServiceOrder
        {
            get => _serviceOrder;
            set => SetProperty(ref _serviceOrder, value);
        }
        public InstrumentType InstrumentType
        {
            get => _instrumentType;
            set => SetProperty(ref _instrumentType, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                // Filtering runs on every change of the text and does nothing until instruments
                // are loaded.
                SearchExecute(value);
            }
        }
        public string EmptyMessage
        {
            get => _emptyMessage;
            set => SetProperty(ref _emptyMessage, value);
        }

        public ICommand FilterCommand { get; private set; }
        public ICommand RemoveInstrumentTypeCommand { get; private set; }
        public ICommand DownloadCommand { get; set; }

        private readonly INavigationService _navigationService;
        private ObservableCollection<object> _selectedItems;
        private Customer _customer;
        private ServiceOrder _serviceOrder;
        private InstrumentType _instrumentType;
        private string _searchText;
        private string _emptyMessage;

        public SelectInstrumentsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            EmptyMessage = AppResources.NoLoadedInstruments;
            Instruments = new List<Instrument>();
            SelectedItems = new ObservableCollection<object>();
            FilterCommand = new Command(ExecuteFilterCommand);
            RemoveInstrumentTypeCommand = new Command(ExecuteRemoveInstrumentTypeCommand);
            DownloadCommand = new Command(ExecuteDownloadCommand);
        }

        private async void ExecuteDownloadCommand() => await ConfirmDownload();

        /// <summary>
        /// The searching text shows only while the request runs; without a customer no request is
        /// made and the message asks for one instead.
        /// </summary>
        public async Task InitializeAsync()
        {
            EmptyMessage = AppResources.NoLoadedInstruments;
            GetParameters();

            IsBusy = true;
            if (Customer != null)
            {
                try
                {
                    EmptyMessage = AppResources.MsgSearchingInstruments;

                    // The token is validated before the request; a failure here or in the fetch
                    // empties the list and reports the exception to App Center instead of failing
                    // the page.
                    await App.ValidateToken();
                    var instruments = await ApiSync.GetInstruments(App.Token, Customer?.Identifier, null, InstrumentType?.Identifier);
                    Instruments.Clear();
                    // Sorted by Code, then by type name, with a missing type giving a null key.
                    Instruments = instruments.OrderBy(i => i.Code)
                                             .ThenBy(i => i.InstrumentType?.Name)
                                             .ToList();
                    EmptyMessage = AppResources.NoLoadedInstruments;
                }
                catch (Exception ex)
                {
                    Instruments.Clear();
                    Crashes.TrackError(ex);
                }

                // Only the ends of the sorted list are flagged here; the search resets the flags
                // of its matches before flagging again.
                if (Instruments.Any())
                {
                    Instruments.First().IsFirst = true;
                    Instruments.Last().IsLast = true;
                }
            }
            else
            {
                Instruments.Clear();
                EmptyMessage = AppResources.MsgSelectCustomerToListInstruments;
            }
            // A new collection replaces the old one, so PropertyChanged is raised by hand for the
            // bound view.
            VisibleInstruments = new ObservableCollection<Instrument>(Instruments);
            OnPropertyChanged(nameof(VisibleInstruments));
            SetSelectedInstruments();
            IsBusy = false;
        }

        private async void ExecuteFilterCommand()
        {
            var navigationParameter = new Dictionary<string, object>
            {
                { "SelectedCustomer", Customer },
                { "$SelectedServiceOrder", ServiceOrder },
                { "SelectedInstrumentType", InstrumentType }
            };
            await _navigationService.PushAsync(new FilterSelectInstrumentsPage(), navigationParameter);
        }

        public async void ExecuteRemoveInstrumentTypeCommand()
        {
            // Clearing the type and running the whole initialization again reloads the customer's
            // instruments without a type filter.
            InstrumentType = null;
            await InitializeAsync();
        }

        private void GetParameters()
        {
            var parameters = _navigationService.GetParameters();
            if (parameters is null) return;
            if (parameters.ContainsKey("SelectedCustomer"))
            {
                var select = parameters["SelectedCustomer"] as Customer;
                // The selection is dropped only when a different customer replaces an existing
                // one; the same customer again, or a first customer, keeps it.
                if (Customer is not null && select is not null && Customer.Identifier != select.Identifier)
                {
                    SelectedItems = new ObservableCollection<object>();
                }
                Customer = select;
            }
            if (parameters.ContainsKey("$SelectedServiceOrder"))
            {
                ServiceOrder = parameters["$SelectedServiceOrder"] as ServiceOrder;
            }
            if (parameters.ContainsKey("SelectedInstrumentType"))
            {
                // A null entry clears the type filter, and a value of another type also yields
                // null through as.
                InstrumentType = parameters["SelectedInstrumentType"] is not null ? parameters["SelectedInstrumentType"] as InstrumentType : null;
            }
            //Limpar objeto
            _navigationService.SetParameters(null);
        }

        private void SearchExecute(string search)
        {
            if (!Instruments.Any()) return;
            var searchResult = new List<Instrument>();
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                // Case-insensitive: an instrument matches if its code, or its type name when it
                // has a type, contains the text.
                searchResult = Instruments.Where(t => t.Code.ToLower().Contains(search)
                                                      || (t.InstrumentType?.Name.ToLower().Contains(search) ?? false)).ToList();
            }
            else
            {
                // Empty text reuses the master list itself, so the flags below are set on those
                // same objects.
                searchResult = Instruments;
            }

            // The bound collection is cleared and refilled in place on the main thread, then the
            // selection is rebuilt against the current load.
            Device.BeginInvokeOnMainThread(() =>
            {
                VisibleInstruments.Clear();
                if (searchResult.Any())
                {
                    searchResult.ForEach(item =>
                    {
                        item.IsLast = false;
                        item.IsFirst = false;
                        VisibleInstruments.Add(item);
                    });
                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;
                }
                SetSelectedInstruments();
            });
        }

        private async Task ConfirmDownload()
        {
            var selected = SelectedItems.Cast<Instrument>();
            // With at least one instrument selected the confirm page receives the selection with
            // the current context; otherwise only an alert is shown.
            if (selected.Any())
            {
                var navigationParameter = new Dictionary<string, object>
                {
                    { "SelectedCustomer", Customer },
                    { "$SelectedServiceOrder", ServiceOrder },
                    { "SelectedInstrumentType", InstrumentType },
                    { "SelectedInstruments", selected }
                };
                await _navigationService.PushAsync(new ConfirmImportInstrumentsPage(), navigationParameter);

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectionProblem, "OK");
            }
        }

        private void SetSelectedInstruments()
        {
            // The old collection is set aside and a fresh one built: each selected instrument is
            // swapped for the object with the same Identifier in Instruments, or kept as is when
            // the current load lacks it. Example: an instrument selected before a reload is
            // replaced by its reloaded copy, so the selected entries are the objects now listed.
            var selectedInstruments = SelectedItems;
            SelectedItems = new ObservableCollection<object>();
            foreach (var item in selectedInstruments.Cast<Instrument>())
            {
                var selected = Instruments.FirstOrDefault(i => i.Identifier == item.Identifier);
                if (selected is not null)
                {
                    SelectedItems.Add(selected);
                }
                else
                {
                    SelectedItems.Add(item);
                }
            }
            // SelectedItems was assigned while still empty, so this second notice tells the view
            // about the filled collection.
            OnPropertyChanged(nameof(SelectedItems));
        }
    }
}
