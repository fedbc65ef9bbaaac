/*
 * Keeps the reference standards of the current user's unit, read from the local database, in a
 * full sorted list and in a second collection that the page binds to. Search text filters the
 * bound collection in place, and hiding marks the selected standards as removed and reloads both
 * lists. The download and options commands show a bottom sheet on Android and an action sheet
 * elsewhere, and both routes pass the chosen label to ExecuteAction, which opens the recovery
 * page, the server selection page or the QR scanner. A scanned code goes to DownloadStandards,
 * which stores the returned standards, bands and measurements and then reloads.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class StandardsViewModel : BaseViewModel
    {
        #region Attributes

        /// <summary>
        /// IgnoreStandards casts every entry to Standard, so this collection must hold only
        /// Standard objects.
        /// </summary>
        private ObservableCollection<object> _selectedItems;
        private string _searchText;

        /// <summary>
        /// The most recently shown sheet, kept so the tap handler can detach itself from it.
        /// </summary>
        private BottomSheetView _bottomSheet;

        #endregion

        #region Properties

        /// <summary>
        /// The full sorted list for the unit. Search filters against it without changing it, and
        /// LoadItems replaces it.
        /// </summary>
        public List<Standard> Standards { get; set; }

        /// <summary>
        /// LoadItems replaces this instance and raises a change notification, while SearchExecute
        /// clears and refills the same instance.
        /// </summary>
        public ObservableCollection<Standard> VisibleStandards { get; set; }

        public ObservableCollection<object> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // The filter runs on every change, so setting the text to empty or whitespace
                // restores the full list.
                SetProperty(ref _searchText, value);
                SearchExecute(value);
            }
        }

        public ICommand OptionsCommand { get; set; }

        public ICommand DownloadCommand { get; set; }

        public ICommand SelectionCommand { get; set; }

        public ICommand HideCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Items load from the database right away, so App.CurrentUser must already be set when the
        /// view model is created.
        /// </summary>
        public StandardsViewModel()
        {
            Standards = new List<Standard>();
            VisibleStandards = new ObservableCollection<Standard>();
            SelectedItems = new ObservableCollection<object>();
            OptionsCommand = new Command(ExecuteOptionsCommand);
            DownloadCommand = new Command(ExecuteDonwloadCommand);
            SelectionCommand = new Command(ExecuteSelectionCommand);
            HideCommand = new Command(ExecuteHideCommand);
            LoadItems();
        }

        #endregion

        #region Command Execution

        private async void ExecuteHideCommand(object obj)
        {
            await IgnoreStandards();
        }

        private void ExecuteSelectionCommand()
        {
            // The selection change is only broadcast; receivers subscribe to "SelectionChanged"
            // with this view model type as the sender.
            MessagingCenter.Send(this, "SelectionChanged");
        }

        private void ExecuteDonwloadCommand()
        {
            // Both branches offer the same AppResources labels, because ExecuteAction matches on
            // the label text.
            if (Device.RuntimePlatform == "Android")
            {
                var items = new List<BottomSheetItem>
                {
                    new BottomSheetItem { Name = AppResources.ActionSearchInList, Icon = "text_search" },
                    new BottomSheetItem { Name = AppResources.ActionImportWithQRCode, Icon = "qrcode" },
                };
                ShowOptionsBottomSheet(items);
            }
            else
            {
                var options = new string[] { AppResources.ActionSearchInList, AppResources.ActionImportWithQRCode };
                ShowOptionsActionSheet(options);
            }
        }

        private void ExecuteOptionsCommand()
        {
            if (Device.RuntimePlatform == "Android")
            {
                var items = new List<BottomSheetItem>
                {
                        new BottomSheetItem { Name = AppResources.RecoverStandards, Icon = "restore" }
                };
                ShowOptionsBottomSheet(items);
            }
            else
            {
                var options = new string[] { AppResources.RecoverStandards };
                ShowOptionsActionSheet(options);
            }
        }

        private async void ShowOptionsActionSheet(string[] options)
        {
            // When the user cancels, the returned cancel label matches no branch in ExecuteAction,
            // so nothing happens.
            var action = await Application.Current.MainPage.DisplayActionSheet(AppResources.Standards, AppResources.Cancel, null, options);
            ExecuteAction(action);
        }

        private async void ShowOptionsBottomSheet(List<BottomSheetItem> items)
        {
            _bottomSheet = new BottomSheetView(AppResources.Standards, items);
            // A new sheet is created on every call and subscribed once, and the handler detaches
            // itself on the first tap.
            _bottomSheet.SeletectItem += BottomSheetSeletectItem;
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        private void BottomSheetSeletectItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
            {
                _bottomSheet.SeletectItem -= BottomSheetSeletectItem;
            }
            // A tap without an item does nothing more, but the handler has already been detached.
            if (e.Item == null)
            {
                return;
            }
            var action = (e.Item as BottomSheetItem).Name;
            ExecuteAction(action);
        }

        /// <summary>
        /// Dispatches on the localized label that was shown, so the compared strings must be the
        /// same resources the sheets use.
        /// </summary>
        private async void ExecuteAction(string action)
        {
            if (action == AppResources.RecoverStandards)
            {
                await App.PushAsync(new StandardsRecoveryPage());
            }
            else if (action == AppResources.ActionSearchInList)
            {
                await SelectStandards();
            }
            else if (action == AppResources.ActionImportWithQRCode)
            {
                await ReadStandard();
            }
        }

        public async Task SelectStandards()
        {
            // IsOnline tells apart no internet, an unreachable server and OK; only OK leads to the
            // selection page.
            EConnection eConnection = new ApiSync().IsOnline();

            if (eConnection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return;
            }
            else if (eConnection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
                return;
            }
            else if (eConnection == EConnection.OK)
            {
                // The page is pushed onto the Detail stack, which requires the main page to be a
                // MainPage.
                await (Application.Current.MainPage as MainPage).Detail.Navigation
                    .PushAsync(new StandardSelectionPage());
            }
        }

        public async Task IgnoreStandards()
        {
            // The cast is lazy, so it is enumerated only inside the database block after the user
            // confirms.
            var standards = SelectedItems.Cast<Standard>();
            var answer = await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.HideStandards, AppResources.Yes, AppResources.No);
            if (answer)
            {
                using (var conn = new Database().GetConnection())
                {
                    foreach (var standard in standards)
                    {
                        standard.Removed = true;
                        // Each selected standard is saved with Removed set to true, and the reload
                        // below rebuilds both lists from the database.
                        conn.Update(standard);
                    }
                }

                LoadItems();
                // A new empty collection raises a property change, so the bound list drops its
                // selection.
                SelectedItems = new ObservableCollection<object>();
            }
        }

        private async Task ReadStandard()
        {
            // Same connectivity check as SelectStandards, except that any status other than the
            // two offline values goes on to the camera.
            EConnection eConnection = new ApiSync().IsOnline();

            if (eConnection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return;
            }
            else if (eConnection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
                return;
            }

            // ConfigureAwait(true) keeps the continuation on the UI context, where the scanner
            // page is then created and pushed.
            var cameraPermission = await Util.CheckPermissionCameraPermissionStatus().ConfigureAwait(true);
            if (!cameraPermission)
                return;

            // The scanner options follow the user's front-camera setting.
            var options = Util.GetScanningOptions(App.CurrentUser.FrontCamera);

            var scanPage = new ZXingScannerPage(options);
            scanPage.OnScanResult += (result) =>
            {
                // Stop scanning
                scanPage.IsScanning = false;

                Device.BeginInvokeOnMainThread(() =>
                {
                    App.PopAsync();
                    // The whole scanned text goes to the server unchanged as the identifiers
                    // string.
                    DownloadStandards(result.Text);
                });
            };

            await App.PushAsync(scanPage);
        }

        private async void DownloadStandards(string identifiers)
        {
            // A second download that arrives while one is running is dropped.
            if (IsBusy)
            {
                return;
            }

            // Only the no-internet case is checked here, since server availability was checked
            // before the scanner opened.
            EConnection eConnection = new ApiSync().IsOnline();

            if (eConnection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return;
            }

            base.IsBusy = true;

            try
            {
                await App.ValidateToken();

                // The request and the inserts run on a background thread.
                await Task.Run(async () =>
                {
                    var standards = await ApiSync.GetStandards(App.Token, identifiers);
                    // When the server returns null, nothing is stored and the list stays as it was.
                    if (standards != null)
                    {
                        var unitId = App.CurrentUser.UnitId;
                        using (var db = new Database().GetConnection())
                        {
                            foreach (var standard in standards)
                            {
                                // Each standard is stamped with the current unit so that GetStandards
                                // for that unit finds it, and the nested instrument type is stored and
                                // its identifier copied into a plain column.
                                standard.UnitId = unitId;
                                standard.InstrumentTypeIdentifier = standard.InstrumentType.Identifier;
                                standard.InstrumentType.UnitId = unitId;
                                // InsertOrReplace overwrites a row with the same primary key, so
                                // importing the same standard again updates it instead of failing.
                                db.InsertOrReplace(standard.InstrumentType);
                                db.InsertOrReplace(standard);

                                foreach (var band in standard.Bands)
                                {
                                    band.StandardIdentifier = standard.Identifier;
                                    band.MeasurementIdentifier = band.Measurement.Identifier;
                                    // The measurement is stored before the band that refers to it by
                                    // identifier.
                                    db.InsertOrReplace(band.Measurement);
                                    db.InsertOrReplace(band);
                                }
                            }
                            // The bound list is rebuilt on the main thread, where the page reads it.
                            Device.BeginInvokeOnMainThread(LoadItems);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Rebuilds both lists from the database, ordered by Code and then by instrument type name.
        /// For example, codes A1/Scale, B2/Gauge and A1/Caliper become A1/Caliper, A1/Scale,
        /// B2/Gauge, and the first and last are flagged for the list layout.
        /// </summary>
        public void LoadItems()
        {
            base.IsBusy = true;

            Standards.Clear();
            using (var conn = new Database().GetConnection())
            {
                Standards = Standard.GetStandards(conn, App.CurrentUser.UnitId)
                    .OrderBy(s => s.Code)
                    .ThenBy(s => s.InstrumentType.Name)
                    .ToList();
            }

            if (Standards.Any())
            {
                // When there is one standard, that same item gets both IsFirst and IsLast.
                Standards.First().IsFirst = true;
                Standards.Last().IsLast = true;
            }
            VisibleStandards = new ObservableCollection<Standard>(Standards);
            OnPropertyChanged(nameof(VisibleStandards));

            base.IsBusy = false;
        }

        /// <summary>
        /// Case-insensitive substring match on the code or the instrument type name; for example,
        /// "cal" matches the type "Caliper" and also the code "CAL-01".
        /// </summary>
        private void SearchExecute(string search)
        {
            // With nothing loaded, VisibleStandards is left as it is.
            if (!Standards.Any())
            {
                return;
            }

            var searchResult = new List<Standard>();
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                searchResult = Standards.Where(t =>
                    t.Code.ToLower().Contains(search) ||
                    t.InstrumentType.Name.ToLower().Contains(search)
                ).ToList();
            }
            else
            {
                // This is the Standards list itself, not a copy.
                searchResult = Standards;
            }

            // The bound collection raises change events, so it is refilled on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                VisibleStandards.Clear();
                if (searchResult.Any())
                {
                    searchResult.ForEach(item =>
                    {
                        // Flags left over from the previous filter or load are reset before the
                        // first and last items of this result are marked.
                        item.IsLast = false;
                        item.IsFirst = false;
                        VisibleStandards.Add(item);
                    });
                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;
                }
            });
        }
        #endregion
    }
}
