/*
 * Backs a list screen of locally stored collections. It loads them from SQLite for the current
 * user's unit, narrows them by a shared filter and by search text into VisibleCollections, and
 * offers per-item actions. InitializeAsync opens the gate for LoadCollections, which picks up any
 * Filter handed back through navigation parameters, rereads the rows and passes them to
 * FilterCollections; SearchExecute narrows the cached list by text before the same filter step.
 * Tapping an item builds an option list (a bottom sheet on Android, an action sheet elsewhere),
 * and ExecuteAction dispatches on the chosen label to finish, remove, edit, review or sync.
 * Syncing rereads the chosen collections, checks their instrument data, posts them through ApiSync
 * and writes the server's identifiers and statuses back into local tables. Selected is the shared
 * state that every action reads, and ExecuteAction clears it once the action's awaited work
 * returns.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Converters;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.InstrumentData;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Preserve with AllMembers keeps every member from being stripped by the Xamarin linker, since
    /// bindings reach these members only by reflection.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class CollectionsViewModel : BaseViewModel, IInitialize
    {
        #region Properties and Fields

        /// <summary>
        /// Used both to push pages and as a parameter channel: OpenFilterExecute sends Filter under
        /// the key "Filter", and LoadCollections reads that key back and then clears the
        /// parameters.
        /// </summary>
        readonly INavigationService _navigationService;

        /// <summary>
        /// Holds the most recently opened Android bottom sheet so BottomSheetSelectedItem can
        /// detach its handler from that sheet.
        /// </summary>
        BottomSheetView _bottomSheet;

        /// <summary>
        /// Stays false until InitializeAsync runs; until then LoadCollections returns at once, so
        /// refresh and the filter-removal commands change Filter but load nothing.
        /// </summary>
        bool _canInitialize;

        /// <summary>
        /// The full list for the unit from the last load; search filters this list, not
        /// VisibleCollections.
        /// </summary>
        public List<Collection> Collections { get; set; }
        /// <summary>
        /// The list the view shows; FilterCollections clears and refills it on every call.
        /// </summary>
        public ObservableRangeCollection<Collection> VisibleCollections { get; set; }

        Collection _selected;
        /// <summary>
        /// Set by the view when an item is tapped; the action methods read it after the sheet
        /// closes, so it must stay set until ExecuteAction or the handler resets it to null.
        /// </summary>
        public Collection Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }

        string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value);
                // Runs a search on every change, so clearing the text shows the full list again,
                // still narrowed by Filter.
                SearchExecute(value);
            }
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                // Set to true at the start of LoadCollections and false at its end;
                // ExecuteRefreshCommand also clears it when it refuses to load.
                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// One instance for the view model's lifetime; the filter page gets this reference, and
        /// LoadCollections copies returned values into it field by field so the reference never
        /// changes.
        /// </summary>
        public CollectionFilter Filter { get; set; }
        #endregion

        #region Commands

        public ICommand RefreshCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand ItemTappedCommand { get; set; }
        /// <summary>
        /// Each of these properties builds a new Command on every read; each removal resets one
        /// filter field to its neutral value and then reloads.
        /// </summary>
        public ICommand RemoveSyncStatusCommand { get { return new Command(ExecutedRemoveSyncStatusCommand); } }
        public ICommand RemoveStatusCommand { get { return new Command(ExecutedRemoveStatusCommand); } }
        public ICommand RemoveStartDateCommand { get { return new Command(ExecutedRemoveStartDateCommand); } }
        public ICommand RemoveEndDateCommand { get { return new Command(ExecutedRemoveEndDateCommand); } }
        /// <summary>
        /// Syncs every eligible collection at once, unlike the per-item Sync action, which sends
        /// only Selected.
        /// </summary>
        public ICommand SyncCollectionsCommand { get { return new Command(ExecutedSyncCollectionsCommand); } }
        #endregion

        public CollectionsViewModel(INavigationService navigationService)
        {
            _canInitialize = false;
            _navigationService = navigationService;

            // The default view shows only unsynced collections of any status and sets no date
            // bounds; nothing is loaded until InitializeAsync.
            Filter = new CollectionFilter()
            {
                SyncStatus = ESyncStatus.NotSync,
                Status = ECollectionStatus.All,
            };

            Collections = new List<Collection>();
            VisibleCollections = new ObservableRangeCollection<Collection>();

            // Refresh is guarded by IsBusy twice: through CanRefreshCommand and again inside
            // ExecuteRefreshCommand.
            RefreshCommand = new Command(ExecuteRefreshCommand, CanRefreshCommand);
            FilterCommand = new Command(OpenFilterExecute);
            ItemTappedCommand = new Command(ItemTappedExecute);
        }

        #region Private Methods

        bool CanRefreshCommand()
        {
            return !IsBusy;
        }

        private async void OpenFilterExecute()
        {
            // The page receives the live Filter object; the result comes back through the
            // navigation parameters on the next LoadCollections.
            var parameters = new Dictionary<string, object> {
                { "Filter", Filter }
            };

            await _navigationService.PushAsync(new FilterCollectionsPage(), parameters);
        }

        void ExecutedRemoveSyncStatusCommand()
        {
            Filter.SyncStatus = ESyncStatus.All;
            // Reload rereads the database rather than refiltering the cached list, so rows changed
            // elsewhere also show up.
            LoadCollections();
        }
        void ExecutedRemoveStatusCommand()
        {
            Filter.Status = ECollectionStatus.All;
            LoadCollections();
        }
        void ExecutedRemoveStartDateCommand()
        {
            Filter.StartDate = null;
            LoadCollections();
        }
        void ExecutedRemoveEndDateCommand()
        {
            Filter.EndDate = null;
            LoadCollections();
        }

        async void ExecutedSyncCollectionsCommand()
        {
            await SyncCollectionsAsync();
        }

        private async void ItemTappedExecute()
        {
            // Depends on the view having bound the tapped item into Selected before this command
            // runs.
            if (Selected == null)
                return;

            ShowCollectionOptions();
        }

        void ExecuteRefreshCommand()
        {
            // While a sync is running, only the refresh indicator is stopped so the pull gesture
            // does not stay spinning.
            if (IsBusy)
            {
                IsRefreshing = false;
                return;
            }

            LoadCollections();
        }
        #endregion

        #region implementation Initialize

        /// <summary>
        /// Contains no awaits, so the load runs synchronously and the returned Task is already
        /// complete when the method returns.
        /// </summary>
        public async Task InitializeAsync()
        {
            _canInitialize = true;
            LoadCollections();
        }

        #endregion


        void SearchExecute(string search)
        {
            // With nothing loaded, the visible list is left as it is rather than cleared.
            if (!Collections.Any())
                return;

            List<Collection> result = new List<Collection>();

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search text and each field are both lowercased, so "Abc" matches a title
                // containing "ABC"; matching is a substring test on title, instrument type, order
                // code, customer, formatted date and table text.
                search = search.ToLower();

                // Instrument fields use the null-conditional test so collections without an
                // instrument, or an instrument without a type, order or customer, are still matched
                // on their own fields.
                result = Collections.Where(t => t.FormatedTitle.ToLower().Contains(search) ||
                                          t.Instrument?.InstrumentType?.Name.ToLower().Contains(search) == true ||
                                          t.Instrument?.OrderService?.Code.ToLower().Contains(search) == true ||
                                          t.Instrument?.Customer?.Name.ToLower().Contains(search) == true ||
                                          t.FormatedDate.ToLower().Contains(search) ||
                                          t.FormatedTabbles.ToLower().Contains(search)).ToList();
            }
            else
            {
                // The same list reference is passed on; FilterCollections builds new lists with
                // Where, so Collections itself is not reordered or shortened.
                result = Collections;
            }

            // The text-matched result still goes through every Filter rule, so search and filter
            // combine.
            FilterCollections(result);
        }
        void LoadCollections()
        {
            if (!_canInitialize)
                return;

            // Every early exit sits before this line, so the refresh indicator is always turned
            // off again below.
            IsRefreshing = true;

            var parameters = _navigationService.GetParameters();

            // The filter page returns its choice under the same key OpenFilterExecute used; the
            // values are copied into the existing Filter instead of replacing it.
            if (parameters != null && parameters.ContainsKey("Filter"))
            {
                var filter = parameters["Filter"] as CollectionFilter;

                Filter.SyncStatus = filter.SyncStatus;
                Filter.Status = filter.Status;
                Filter.StartDate = filter.StartDate;
                Filter.EndDate = filter.EndDate;
            }

            // Clearing the parameters means a returned filter is applied only once, and later
            // reloads keep Filter exactly as it stands.
            _navigationService.SetParameters(null);

            Database db = new Database();
            // Each load opens its own connection, and the using block disposes it once the rows
            // are read.
            using (SQLiteConnection _conn = db.GetConnection())
            {
                // Only collections for the signed-in user's unit are read; the cached list is
                // replaced, not merged.
                Collections = Collection.GetCollections(_conn, App.CurrentUser.UnitId);
                // The fresh list goes straight to the filter step, so the current SearchText is
                // not applied to this result.
                FilterCollections(Collections);
            }

            IsRefreshing = false;
        }
        /// <summary>
        /// Applies sync status, then completion status, then start date, then end date, each as a
        /// new list; ESyncStatus.All and ECollectionStatus.All match no branch and filter nothing.
        /// </summary>
        void FilterCollections(List<Collection> collections)
        {
            // The visible list is emptied first, so an empty input leaves the screen empty.
            if (VisibleCollections.Any())
                VisibleCollections.Clear();

            if (collections.Any())
            {
                if (Filter.SyncStatus == ESyncStatus.NotSync)
                {

                    collections = collections.Where(c => !c.IsSynced)
                                             .ToList();
                }
                else if (Filter.SyncStatus == ESyncStatus.Sync)
                {

                    collections = collections.Where(c => c.IsSynced)
                                             .ToList();
                }

                if (Filter.Status == ECollectionStatus.InProgress)
                {
                    collections = collections.Where(c => !c.IsFinished)
                                                 .ToList();
                }
                else if (Filter.Status == ECollectionStatus.Finished)
                {
                    collections = collections.Where(c => c.IsFinished)
                                                 .ToList();
                }

                if (Filter.StartDate.HasValue)
                {
                    // Both sides are cut to their date part, so the bounds are inclusive whole
                    // days: with StartDate at 10 March 14:00, a collection from 10 March 09:00
                    // still passes.
                    collections = collections.Where(c => c.Date.Date >= Filter.StartDate.Value.Date)
                                 .ToList();
                }

                if (Filter.EndDate.HasValue)
                {
                    collections = collections.Where(c => c.Date.Date <= Filter.EndDate.Value.Date)
                                 .ToList();
                }

                if (collections.Any())
                {
                    // Marks the ends of the final list, presumably for item templates that style
                    // the first and last rows differently.
                    collections.First().IsFirst = true;
                    collections.Last().IsLast = true;
                }
            }
            // AddRange adds the whole list in one call; the two notifications afterwards make
            // bindings re-read the list and the Filter fields changed above.
            VisibleCollections.AddRange(collections, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            this.OnPropertyChanged(nameof(VisibleCollections));
            this.OnPropertyChanged(nameof(Filter));
        }

        /// <summary>
        /// Both branches offer the same labels in the same order, and ExecuteAction matches on the
        /// label text, so a change to one branch needs the same change in the other.
        /// </summary>
        async void ShowCollectionOptions()
        {
            if (Selected == null)
                return;

            string title = Selected.FormatedTitle;
            if (Device.RuntimePlatform == "Android")
            {
                var items = new List<BottomSheetItem>();

                // Review Instrument appears only for an instrument duplicate; Continue and Finish
                // appear only while the collection is unfinished.
                if (Selected.StatusValidate == EStatusColectValidate.INSTRUMENT_DUPLICATE)
                {
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "scale",
                        Name = AppResources.ActionReviewInstrument,
                    });
                }

                if (!Selected.IsFinished)
                {
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "ic_table_edit",
                        Name = AppResources.ActionContinueCal,
                    });
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "table_check",
                        Name = AppResources.ActionFinishCal,
                    });
                }
                // The Sync and Resync conditions are exact opposites, so exactly one of them is
                // offered: for example, an unfinished, unsynced collection with status OK gets
                // Continue, Finish, Sync and Remove.
                if (!Selected.IsSynced && Selected.StatusValidate != EStatusColectValidate.COLECT_DUPLICATE)
                {
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "cloud_upload",
                        Name = AppResources.ActionSync,
                    });
                }
                if (Selected.IsSynced || Selected.StatusValidate == EStatusColectValidate.COLECT_DUPLICATE)
                {
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "cloud_refresh",
                        Name = AppResources.ActionResync,
                    });
                }
                if (Selected.IsFinished)
                {
                    items.Add(new BottomSheetItem()
                    {
                        Icon = "pencil",
                        Name = AppResources.ActionEdit,
                    });
                }

                // Remove is always offered, and always last.
                items.Add(new BottomSheetItem()
                {
                    Icon = "delete",
                    Name = AppResources.ActionRemove,
                });

                await ShowOptionsBottomSheet(items, title);

            }
            else
            {
                var options = new List<string>();

                if (Selected.StatusValidate == EStatusColectValidate.INSTRUMENT_DUPLICATE)
                {
                    options.Add(AppResources.ActionReviewInstrument);
                }
                if (!Selected.IsFinished)
                {
                    options.Add(AppResources.ActionContinueCal);
                    options.Add(AppResources.ActionFinishCal);
                }

                if (!Selected.IsSynced && Selected.StatusValidate != EStatusColectValidate.COLECT_DUPLICATE)
                {
                    options.Add(AppResources.ActionSync);
                }
                if (Selected.IsSynced || Selected.StatusValidate == EStatusColectValidate.COLECT_DUPLICATE)
                {
                    options.Add(AppResources.ActionResync);
                }
                if (Selected.IsFinished)
                {
                    options.Add(AppResources.ActionEdit);
                }
                options.Add(AppResources.ActionRemove);
                await ShowOptionsActionSheet(options.ToArray(), title);

            }
        }

        private async Task ShowOptionsActionSheet(string[] options, string title)
        {
            // The action sheet returns the chosen label, the Cancel text, or null; any value that
            // matches no action falls through ExecuteAction and only clears Selected.
            string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);
            ExecuteAction(action);
        }

        private async Task ShowOptionsBottomSheet(List<BottomSheetItem> items, string title)
        {
            // A new sheet and handler are created for each tap, and the handler detaches itself
            // when an item is chosen.
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSelectedItem;

            // Returns once the popup is shown, not when an item is picked; the choice arrives
            // later through the SeletectItem event.
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        void BottomSheetSelectedItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
            {
                // Detaching before acting means the sheet instance no longer calls into this view
                // model.
                _bottomSheet.SeletectItem -= BottomSheetSelectedItem;
            }

            if (e.Item == null)
            {
                // A null item is treated as a dismissal, and the selection is cleared without
                // running any action.
                Selected = null;
                return;
            }
            // The bottom sheet item's Name carries the same resource label the action sheet uses,
            // so both paths share one dispatcher.
            ExecuteAction((e.Item as BottomSheetItem)?.Name);
        }

        async void ExecuteAction(string action)
        {
            // Dispatch compares against localized resource strings, so every action label must be
            // distinct in each language.
            if (action == AppResources.ActionSync)
            {
                await SendCollections();
            }
            else if (action == AppResources.ActionResync)
            {
                await ResyncCollection();
            }
            else if (action == AppResources.ActionFinishCal)
            {
                await FinishCollection();
            }
            else if (action == AppResources.ActionReview)
            {
                await ReviewCollection();
            }
            else if (action == AppResources.ActionReviewInstrument)
            {
                await EditInstrumentExecute();
            }
            else if (action == AppResources.ActionContinueCal || action == AppResources.ActionEdit)
            {
                // Continue and Edit open the same data page.
                await EditCollection();
            }
            else if (action == AppResources.ActionRemove)
            {
                await RemoveCollection();
            }
            // Reset only after the awaited action returns, because every action reads Selected
            // while it runs.
            Selected = null;
        }

        async Task EditCollection()
        {
            // Requires MainPage to be a MainPage; the collection is pushed onto its detail
            // navigation stack.
            await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new CollectionDataPage(Selected));
        }

        async Task FinishCollection()
        {
            bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ActionFinishCal, string.Format(AppResources.MsgFinish, Selected.Code), AppResources.Yes, AppResources.No);

            if (answer)
            {
                Database db = new Database();
                using (SQLiteConnection _conn = db.GetConnection())
                {
                    // Only the flag changes; the row is matched by Identifier and then the list is
                    // reloaded to show the new state.
                    _conn.Execute("update collections set IsFinished=1 where Identifier=?", Selected.Identifier);
                }
                LoadCollections();
            }
        }

        async Task RemoveCollection()
        {
            bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Remove, string.Format(AppResources.RemoveCollection, Selected.Code), AppResources.Remove, AppResources.Cancel);
            if (answer)
            {
                Database db = new Database();
                using (SQLiteConnection _conn = db.GetConnection())
                {
                    // Removal sets a flag and keeps the row; the queries below and the sync query
                    // skip rows with Removed=1.
                    _conn.Execute("update collections set Removed=1 where Identifier=?", Selected.Identifier);

                    // Recounts the instrument's pending work as its collections that are neither
                    // removed nor synced: an instrument with three unsynced collections, one of
                    // them just removed, stores 2.
                    _conn.Execute("update instruments set Collections=(select count(Identifier) from collections where InstrumentIdentifier=? and Removed=0 and IsSynced=0) where Identifier=?", Selected.Instrument.Identifier, Selected.Instrument.Identifier);
                }
            }
            // Runs even when the user cancels, so the list is rebuilt either way.
            LoadCollections();
        }

        async Task ResyncCollection()
        {
            var collection = Selected;

            bool answer = false;
            // Only a collection duplicate is asked about, and No sends nothing; for anything else the
            // answer stays false and the status is left alone, but the send below still runs.
            if (collection.StatusValidate == EStatusColectValidate.COLECT_DUPLICATE)
            {
                answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, string.Format(AppResources.CollectDuplicateMessage, collection.FormatedTitle), AppResources.Yes, AppResources.No);
                if (!answer)
                    return;
            }

            if (answer)
            {
                Database db = new Database();
                using (SQLiteConnection _conn = db.GetConnection())
                {
                    // The object and its row are both marked OK; the object is the same one
                    // Selected refers to, so the send below sees the new status.
                    collection.StatusValidate = EStatusColectValidate.OK;
                    _conn.Execute("update collections set StatusValidate=1 where Identifier=?", collection.Identifier);
                }
            }
            // Sends through the single-item path, which asks again when the collection is already
            // synced.
            await SendCollections();
        }

        async Task SendCollections()
        {
            // Starts as true so a finished, unsynced collection is sent without a prompt.
            bool answer = true;
            if (!Selected.IsFinished)
            {
                answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ActionSync, string.Format(AppResources.MsgSendNoFinish, Selected.Code), AppResources.Sync, AppResources.Cancel);
            }

            if (Selected.IsSynced)
            {
                // For a synced collection this second answer replaces the first, so for an
                // unfinished, synced item only the second prompt decides.
                answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, string.Format(AppResources.MsgResync, Selected.Code), AppResources.Sync, AppResources.Cancel);
            }

            if (answer)
            {
                // The list holds one item, so the multi-item confirmation inside
                // SyncCollectionsAsync is skipped.
                IsBusy = true;
                await SyncCollectionsAsync(new List<Collection> { Selected });
                IsBusy = false;

                LoadCollections(); //Recarega a lista de coletas para atualizar os nao sincronizados
            }
        }

        async Task SyncCollectionsAsync()
        {
            IsBusy = true;

            List<Collection> collections = null;
            // The query runs on a worker thread; the prompts that follow run after the await.
            await Task.Run(() =>
            {
                Database db = new Database();
                using (SQLiteConnection _conn = db.GetConnection())
                {
                    // Eligible rows are not removed, not synced, finished, and either validated OK
                    // or not yet validated, so both kinds of duplicate are left out.
                    collections = _conn.Table<Collection>().Where(c => !c.Removed && !c.IsSynced && c.IsFinished &&
                                                                  (c.StatusValidate == EStatusColectValidate.OK ||
                                                                   c.StatusValidate == EStatusColectValidate.NOTVALIDATE)
                    ).ToList();
                }
            });

            // With nothing eligible, the busy flag is released here, because the rest of the
            // method is skipped.
            if (!collections.Any())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.NoCollectToSync, "OK");
                IsBusy = false;
                return;
            }

            await SyncCollectionsAsync(collections);

            // The preference prompt follows the inner call whatever it did, including when it
            // returned early for no connection or a declined confirmation.
            EnviromentPreferences preferences = new EnviromentPreferences();

            if (preferences.HasPreferences)
            {
                bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ClearGlobalAmbientConditionSettings, AppResources.Yes, AppResources.No);

                if (answer)
                {
                    preferences.ClearEnviromentPreferences();
                }
            }

            IsBusy = false;

            LoadCollections(); //Recarega a lista de coletas para atualizar os nao sincronizados
        }

        async Task SyncCollectionsAsync(IEnumerable<Collection> list)
        {
            var api = new ApiSync();

            // Only the offline state stops the sync here; any other connection state carries on.
            var online = api.IsOnline();
            if (online == EConnection.InternetOffline)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return;
            }

            bool answer = true;

            // Confirmation is asked only when more than one collection is being sent.
            if (list.Count() > 1)
            {
                answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SyncConfirmDialog, AppResources.Yes, AppResources.No);
            }

            if (!answer)
                return;

            // The token is validated before App.Token is read for the post below.
            await App.ValidateToken();

            Database db = new Database();
            using (SQLiteConnection _conn = db.GetConnection())
            {
                List<Collection> collections = new List<Collection>();
                foreach (Collection collection in list)
                {
                    // Each collection is reread from the database rather than taken from the list
                    // passed in, and only its read logs that are not yet sent are attached.
                    var coll = Collection.GetCollection(_conn, collection.Identifier);

                    _conn.Table<ReadLog>().ToList();
                    coll.ReadLogs = _conn.Table<ReadLog>().Where(rl => rl.CollectionIdentifier == coll.Identifier && !rl.Sended).ToList();

                    collections.Add(coll);

                    // Any failed check shows one alert and returns before anything is posted, so
                    // one incomplete instrument holds back the whole batch, including collections
                    // checked earlier.
                    if (coll.Instrument.Code == null || string.IsNullOrEmpty(coll.Instrument.Code))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CodeCannotBeEmpty, AppResources.Ok);
                        return;
                    }

                    if (coll.Instrument.InstrumentType == null || string.IsNullOrEmpty(coll.Instrument.InstrumentType.Name))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.InstrumentType, AppResources.Ok);
                        return;
                    }
                    if (coll.Instrument.CurrentSector == null || string.IsNullOrEmpty(coll.Instrument.CurrentSector.Name))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.WarningSector, AppResources.Ok);
                        return;
                    }

                    // A frequency of zero passes; only negative months are rejected.
                    if (coll.Instrument.CalibrationFrequencyMonths < 0)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CalibrationType, AppResources.Ok);
                        return;
                    }

                    if (coll.Instrument.OrderService == null || string.IsNullOrEmpty(coll.Instrument.OrderService.Code))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceOrder, AppResources.Ok);
                        return;
                    }
                }

                // A null response writes nothing locally and shows no result message.
                SyncResult response = await Helpers.ApiSync.PostCollections(App.Token, collections);
                if (response != null)
                {
                    // The server reports a status per collection identifier; only collections
                    // whose identifier comes back with OK count as synced.
                    var synced = collections.Where(c => response.Collection.Where(rc => rc.Status == ECollectionSyncStatus.OK)
                                                                           .Select(rc => rc.Identifier)
                                                                           .ToList()
                                                                           .Contains(c.Identifier)
                                      ).ToList();

                    //Substitui o fornecedor offline pelo subistiruido(online)
                    foreach (var supplier in response.Supplier)
                    {
                        // The server returns old-to-new supplier identifier pairs; instruments are
                        // repointed first, and then the supplier row takes the new key with its
                        // changed flag cleared, so every reference moves with it.
                        _conn.Execute("update instruments set SupplierIdentifier=? where SupplierIdentifier=?", supplier.New, supplier.Old);

                        _conn.Execute("update suppliers set Identifier=?, IsChanged=0 where Identifier=?", supplier.New, supplier.Old);
                    }
                    // When no supplier was replaced, the changed flag is cleared on suppliers
                    // attached to the successfully synced collections.
                    if (response.Supplier.Count == 0)
                    {

                        if (synced.Count(c => c.Instrument.Supplier != null && c.Instrument.Supplier.IsChanged) > 0)
                        {
                            foreach (var col in synced.Where(c => c.Instrument.Supplier != null && c.Instrument.Supplier.IsChanged).ToList())
                            {
                                _conn.Execute("update suppliers set IsChanged=0 where Identifier=?", col.Instrument.SupplierIdentifier);
                            }
                        }
                    }

                    //Substitui o modelo offline pelo subistiruido(online)
                    foreach (var model in response.InstrumentModel)
                    {
                        // Same old-to-new replacement as for suppliers, applied to instrument
                        // models and the instruments that use them.
                        _conn.Execute("update instruments set InstrumentModelIdentifier=? where InstrumentModelIdentifier=?", model.New, model.Old);

                        _conn.Execute("update instruments_models set Identifier=?, IsChanged=0 where Identifier=?", model.New, model.Old);
                    }

                    // When no model was replaced, the changed flag is cleared on models used by
                    // successfully synced collections.
                    if (response.InstrumentModel.Count == 0)
                    {

                        if (synced.Count(c => c.Instrument.InstrumentModel != null && c.Instrument.InstrumentModel.IsChanged) > 0)
                        {
                            foreach (var col in synced.Where(c => c.Instrument.InstrumentModel != null && c.Instrument.InstrumentModel.IsChanged).ToList())
                            {
                                _conn.Execute("update instruments_models set IsChanged=0 where Identifier=?", col.Instrument.InstrumentModelIdentifier);
                            }
                        }
                    }

                    //Salva a coleta do mobile com a mesma resposta vinda do servidor
                    foreach (var coleret in response.Collection)
                    {
                        // Results with no matching local collection are skipped.
                        var col = collections.FirstOrDefault(x => x.Identifier == coleret.Identifier);

                        if (coleret.Status == ECollectionSyncStatus.OK && col != null)
                        {
                            // The server's code is stored as FinalCode, and the row is marked
                            // synced with the local time and status OK.
                            col.FinalCode = coleret.Code;
                            col.IsSynced = true;
                            col.SyncDate = DateTime.Now;
                            col.StatusValidate = EStatusColectValidate.OK;
                            _conn.Update(col);

                            // Runs after the update above, so this collection no longer counts
                            // among the instrument's unsynced collections.
                            _conn.Execute("update instruments set Collections=(select count(Identifier) from collections where InstrumentIdentifier=? and Removed=0 and IsSynced=0) where Identifier=?", col.Instrument.Identifier, col.Instrument.Identifier);
                            //Coloca o status de alterado do instrumento sincronizado como falso
                            _conn.Execute("update instruments set IsChanged=0 where Identifier=?", col.InstrumentIdentifier);
                            // Marks every read log of the collection as sent, not only the ones
                            // loaded for this post.
                            _conn.Execute("update readlogs set Sended=1 where CollectionIdentifier=?", col.Identifier);
                        }
                    }

                    //Envia mensagem de resposta para o usuario
                    if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.OK) == collections.Count)
                    {
                        // Success is reported only when the OK count equals the number of
                        // collections sent.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SyncedCollections, AppResources.Ok);
                    }
                    else
                    {
                        // Otherwise the message lists each collection under its failure group:
                        // with three sent, two OK and one InstrumentCodeDuplicate, it holds the
                        // header, the duplicate-code line and one line with that collection's
                        // server code and local instrument code; any other non-OK status adds no
                        // line of its own.
                        var message = AppResources.SomeCollectionsNotSynchornizes;

                        if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.CollectionSaveFailure) > 0)
                        {
                            foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.CollectionSaveFailure).ToList())
                            {
                                message += Environment.NewLine + string.Format(AppResources.ColletionWithInstrument, item.Code, collections.FirstOrDefault(x => x.Identifier == item.Identifier)?.Instrument.Code);
                            }
                        }

                        if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.InstrumentCodeDuplicate) > 0)
                        {
                            message += Environment.NewLine + AppResources.InstrumentDuplicateCode;
                            foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.InstrumentCodeDuplicate).ToList())
                            {
                                message += Environment.NewLine + string.Format(AppResources.ColletionWithInstrument, item.Code, collections.FirstOrDefault(x => x.Identifier == item.Identifier)?.Instrument.Code);
                            }
                        }

                        if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.InstrumentSaveFailure) > 0)
                        {
                            message += Environment.NewLine + AppResources.InstrumentNotUpdated;
                            foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.InstrumentSaveFailure).ToList())
                            {
                                message += Environment.NewLine + string.Format(AppResources.ColletionWithInstrument, item.Code, collections.FirstOrDefault(x => x.Identifier == item.Identifier)?.Instrument.Code);
                            }
                        }

                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, message, AppResources.Ok);
                    }

                    // The usage event is sent only when at least one collection was synced, and it
                    // carries just the count.
                    if (synced.Count > 0)
                    {
                        var parameters = new Dictionary<string, string> {
                            { "COUNT", synced.Count.ToString()}
                        };
                        Util.TrackEvent("COLLECTION-SYNC-BY-USER-UNIT", parameters);
                    }

                    // Broadcasts "UPDATE" from this view model to any MessagingCenter subscriber,
                    // once per non-null response.
                    MessagingCenter.Send(this, "UPDATE");
                }
            }
        }

        async Task ReviewCollection()
        {
            // A collection duplicate goes to the accept prompt; every other status goes to the
            // instrument choice.
            if (Selected != null && Selected.StatusValidate == EStatusColectValidate.COLECT_DUPLICATE)
            {
                await AcceptCollectionExecute(Selected);
            }
            else
            {
                await EditInstrumentExecute();
            }
        }

        #region Public Methods

        /// <summary>
        /// Callable from outside with any collection; a null argument returns before Selected is
        /// cleared or anything reloads.
        /// </summary>
        public async Task AcceptCollectionExecute(Collection collection)
        {
            if (collection == null)
                return;


            bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, string.Format(AppResources.CollectDuplicateMessage, collection.FormatedTitle), AppResources.Yes, AppResources.No);

            // Declining changes nothing in the database, but the selection is still cleared and
            // the list reloaded below.
            if (answer)
            {
                Database db = new Database();
                using (SQLiteConnection _conn = db.GetConnection())
                {
                    collection.StatusValidate = EStatusColectValidate.OK;
                    _conn.Execute("update collections set StatusValidate=1 where Identifier=?", collection.Identifier);
                }
            }

            Selected = null;

            LoadCollections();
        }


        public async Task EditInstrumentExecute()
        {
            // Replacing the instrument opens the band review page; cancel does nothing.
            string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(string.Format(AppResources.InstrumentDuplicateTitle, Selected.Code), AppResources.Cancel, null, AppResources.EditLocalInstrumet, AppResources.ReplaceInstrument);

            // Edit Local Instrument opens the instrument page only when the collection has an
            // instrument; otherwise nothing opens.
            if (action == AppResources.EditLocalInstrumet)
            {
                if (Selected.Instrument != null)
                {
                    await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new InstrumentDataPage(Selected.Instrument));
                }
            }
            else if (action == AppResources.ReplaceInstrument)
            {
                // The page constructors get their references before Selected is cleared below, so
                // the pushed pages keep working on them.
                await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new ReviseInstrumentBandsPage(Selected));
            }

            Selected = null;
        }
        #endregion
    }
}
