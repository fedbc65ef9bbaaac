/*
 * Lists a unit's collections for a chosen month and year and sends selected ones to the server,
 * then writes the server's answer back into the local database. ExecuteGetListCommand fills
 * CollectionList from the database, and the flags IsRunning, HasContent and HasNoContent follow
 * each load. ExecuteSyncCommand rereads each selected collection with its unsent read logs and
 * posts them. It then applies supplier and model identifier remaps, marks accepted collections
 * synced and reports failures by status. The edit, accept and remove actions each look up or
 * change one collection, and the accept and remove actions finish by reloading the list.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.InstrumentData;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class CollectionSyncViewModel : BaseViewModel
    {
        /// <summary>
        /// The synced flag is stored in Synced and later passed to Collection.GetCollections, so
        /// one view model instance only ever lists one side of the synced/unsynced split.
        /// </summary>
        public CollectionSyncViewModel(bool synced)
        {
            Synced = synced;
            IsRunning = false;
            HasNoContent = true;
            HasContent = false;
            Month = DateTime.Now.Month;
            Year = DateTime.Now.Year.ToString();
            IsEnabled = true;
            CollectionList = new ObservableRangeCollection<Collection>();

            GetListCommand = new Command(ExecuteGetListCommand);
            // The can-execute check ignores its argument and looks at the IsSelected flags of the
            // loaded items in CollectionList.
            SyncCommand = new Command<List<Collection>>(ExecuteSyncCommand, CanExecuteSyncCommand);

            // Set here while CollectionList is still empty, so the setter's loops touch no items
            // at this point.
            IsSelectionEnabled = false;

            IsBusy = false;
        }

        #region Propriedades

        /// <summary>
        /// Refilled in place by ExecuteGetListCommand rather than replaced, so bindings keep the
        /// same collection instance.
        /// </summary>
        public ObservableRangeCollection<Collection> CollectionList { get; set; }

        public bool Synced { get; set; }

        string _year;
        public string Year
        {
            get => _year;
            set => SetProperty(ref _year, value);
        }

        /// <summary>
        /// Month 0 requests all months: MonthList puts its all entry at index 0 and January to
        /// December at 1 to 12, the numbering DateTime.Month uses.
        /// </summary>
        int _month;
        public int Month
        {
            get => _month;
            set => SetProperty(ref _month, value);
        }

        bool _hasNoContent;
        public bool HasNoContent
        {
            get => _hasNoContent;
            set => SetProperty(ref _hasNoContent, value);
        }

        bool _hasContent;
        public bool HasContent
        {
            get => _hasContent;
            set => SetProperty(ref _hasContent, value);
        }

        /// <summary>
        /// True while ExecuteGetListCommand runs; ExecuteSyncCommand returns at once if it sees
        /// this set.
        /// </summary>
        bool _isRunning;
        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public Command GetListCommand { get; }

        public Command SyncCommand { get; }

        bool _isSelectionEnabled;
        public bool IsSelectionEnabled
        {
            get => _isSelectionEnabled;
            // Edition and selection are kept mutually exclusive on every item currently in
            // CollectionList. Items added by a later reload are not touched by this setter.
            set
            {
                SetProperty(ref _isSelectionEnabled, value);

                if (_isSelectionEnabled)
                {
                    foreach (var item in CollectionList)
                    {
                        item.IsEditionEnabled = false;
                        item.IsSelectionEnabled = true;
                    }
                }
                else
                {
                    foreach (var item in CollectionList)
                    {
                        item.IsEditionEnabled = true;
                        item.IsSelectionEnabled = false;
                    }
                }
            }
        }

        public List<string> MonthList => new List<string>
        {
           $"[{AppResources.All}]",
           AppResources.January,
           AppResources.February,
           AppResources.March,
           AppResources.April,
           AppResources.May,
           AppResources.June,
           AppResources.July,
           AppResources.August,
           AppResources.September,
           AppResources.October,
           AppResources.November,
           AppResources.December,
        };

        /// <summary>
        /// Rebuilt on each read, from 2017 up to and including the current year; in 2024 that gives
        /// eight entries, 2017 to 2024.
        /// </summary>
        public List<string> YearList
        {
            get
            {
                var list = new List<string>();

                var year = 2017;

                while(year <= DateTime.Now.Year)
                {
                    list.Add(year.ToString());
                    year++;
                }

                return list;
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// The list argument supplies only identifiers; each collection is reloaded from the
        /// database so the post carries stored values, not the bound copies.
        /// </summary>
        async void ExecuteSyncCommand(List<Collection> list)
        {
            if (IsRunning)
                return;

            // Only EConnection.InternetOffline stops the sync here; any other connection state
            // goes on to the confirmation prompt.
            var connection = new ApiSync().IsOnline();

            if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return;
            }

            var result = await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SyncConfirmDialog, AppResources.Yes, AppResources.No);

            // IsEnabled and IsBusy are only changed inside this branch, so declining the prompt
            // leaves both as they were.
            if (result)
            {
                IsEnabled = false;

                IsBusy = true;

                // The token is validated before any post so that App.Token is current for
                // PostCollections below.
                await App.ValidateToken();

                // Removed codes are sent before the collections themselves are posted.
                await Collection.SendRemovedCodes();

                using (var conn = new Database().GetConnection())
                {
                    var auxList = new List<Collection>();

                    foreach (var item in list)
                    {
                        var collect = Collection.GetCollection(conn, item.Identifier);

                        conn.Table<ReadLog>().ToList();

                        // Only read logs not yet marked Sended are attached, so logs confirmed by
                        // an earlier sync are not posted again.
                        collect.ReadLogs = conn.Table<ReadLog>().Where(rl => rl.CollectionIdentifier == collect.Identifier && rl.Sended == false).ToList();
                        
                        auxList.Add(collect);
                    }

                    // POST collection list

                    var response = await ApiSync.PostCollections(App.Token, auxList);

                    // A null response means the post failed as a whole; nothing local is changed
                    // and the list is still reloaded below.
                    if (response == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SyncFailed, AppResources.Ok);
                    }
                    else
                    {
                        // Select correct collectins
                        var collectList = auxList.Where(c => response.Collection.Where(rc => rc.Status == ECollectionSyncStatus.OK).Select(rc => rc.Identifier).ToList().Contains(c.Identifier)).ToList();

                        // Each remap moves instruments pointing at the old supplier identifier to
                        // the new one and renames the supplier row itself, clearing its IsChanged
                        // flag, so both tables keep agreeing.
                        foreach (var supReplace in response.Supplier)
                        {
                            conn.Execute("update instruments set SupplierIdentifier=? where SupplierIdentifier=?", supReplace.New, supReplace.Old);

                            conn.Execute("update suppliers set Identifier=?, IsChanged=0 where Identifier=?", supReplace.New, supReplace.Old);
                        }

                        // With no remaps returned, changed suppliers of accepted collections still
                        // need IsChanged cleared so they are not treated as pending again.
                        if(response.Supplier.Count == 0)
                        {
                            if (collectList.Count(c => c.Instrument.Supplier != null && c.Instrument.Supplier.IsChanged) > 0)
                            {
                                foreach (var item in collectList.Where(c => c.Instrument.Supplier != null && c.Instrument.Supplier.IsChanged).ToList())
                                {
                                    conn.Execute("update suppliers set IsChanged=0 where Identifier=?", item.Instrument.SupplierIdentifier);
                                }
                            }
                        }

                        // Same remap as for suppliers, applied to instrument models and the
                        // instruments that reference them.
                        foreach (var modelReplace in response.InstrumentModel)
                        {
                            conn.Execute("update instruments set InstrumentModelIdentifier=? where InstrumentModelIdentifier=?", modelReplace.New, modelReplace.Old);

                            conn.Execute("update instruments_models set Identifier=?, IsChanged=0 where Identifier=?", modelReplace.New, modelReplace.Old);
                        }

                        if(response.InstrumentModel.Count == 0)
                        {
                            if (collectList.Count(c => c.Instrument.InstrumentModel != null && c.Instrument.InstrumentModel.IsChanged) > 0)
                            {
                                foreach (var item in collectList.Where(c => c.Instrument.InstrumentModel != null && c.Instrument.InstrumentModel.IsChanged).ToList())
                                {
                                    conn.Execute("update instruments_models set IsChanged=0 where Identifier=?", item.Instrument.InstrumentModelIdentifier);
                                }
                            }
                        }

                        // Entries whose identifier matches no posted collection, or whose status
                        // is not OK, leave local rows untouched.
                        foreach (var collectResponse in response.Collection)
                        {
                            var item = auxList.FirstOrDefault(x => x.Identifier == collectResponse.Identifier);

                            if (collectResponse.Status == ECollectionSyncStatus.OK && item != null)
                            {
                                // The code returned by the server becomes FinalCode, which
                                // RemoveCollection later prefers when showing the collection.
                                item.FinalCode = collectResponse.Code;

                                item.IsSynced = true;

                                item.SyncDate = DateTime.Now;

                                conn.Update(item);

                                // Recounts the instrument's collections that are neither removed
                                // nor synced. An instrument with three unsynced collections, one
                                // of them just accepted, ends with Collections set to 2.
                                conn.Execute("update instruments set Collections=(select count(Identifier) from collections where InstrumentIdentifier=? and Removed=0 and IsSynced=0) where Identifier=?", item.Instrument.Identifier, item.Instrument.Identifier);

                                conn.Execute("update instruments set IsChanged=0 where Identifier=?", item.InstrumentIdentifier);

                                conn.Execute("update readlogs set Sended=1 where CollectionIdentifier=?", item.Identifier);
                            }
                        }

                        // Full success only when the number of OK entries equals the number of
                        // collections posted. Otherwise the message lists each failed collection
                        // under its failure kind.
                        if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.OK) == auxList.Count)
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SyncedCollections, AppResources.Ok);
                        }
                        else
                        {
                            var msg = AppResources.SomeCollectionsNotSynchornizes;

                            // Each failure line pairs the response code with the instrument code
                            // of the posted collection that has the same identifier.
                            if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.CollectionSaveFailure) > 0)
                            {
                                foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.CollectionSaveFailure).ToList())
                                {
                                    msg += $"{Environment.NewLine}{string.Format(AppResources.ColletionWithInstrument, item.Code, auxList.FirstOrDefault(x => x.Identifier == item.Identifier).Instrument.Code)}";
                                }
                            }

                            if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.InstrumentCodeDuplicate) > 0)
                            {
                                msg += $"{Environment.NewLine}{AppResources.InstrumentDuplicateCode}";

                                foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.InstrumentCodeDuplicate).ToList())
                                {
                                    msg += $"{Environment.NewLine}{string.Format(AppResources.ColletionWithInstrument, item.Code, auxList.FirstOrDefault(x => x.Identifier == item.Identifier).Instrument.Code)}";
                                }
                            }

                            if (response.Collection.Count(x => x.Status == ECollectionSyncStatus.InstrumentSaveFailure) > 0)
                            {
                                msg += $"{Environment.NewLine}{AppResources.InstrumentNotUpdated}";

                                foreach (var item in response.Collection.Where(x => x.Status == ECollectionSyncStatus.InstrumentSaveFailure).ToList())
                                {
                                    msg += $"{Environment.NewLine}{string.Format(AppResources.ColletionWithInstrument, item.Code, auxList.FirstOrDefault(x => x.Identifier == item.Identifier).Instrument.Code)}";
                                }
                            }

                            await Application.Current.MainPage.DisplayAlert(AppResources.Attention, msg, AppResources.Ok);
                        }

                        // Broadcast with this view model as sender after any non-null response,
                        // whether or not every collection was accepted.
                        MessagingCenter.Send(this, "UPDATE");
                    }
                }

                // Reloads from the database so the list reflects the new sync flags, then
                // re-enables the view.
                ExecuteGetListCommand();

                IsEnabled = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false while nothing in CollectionList is selected, which disables the sync
        /// command.
        /// </summary>
        bool CanExecuteSyncCommand(List<Collection> collections)
        {
            return CollectionList.Any(x => x.IsSelected);
        }

        public void ExecuteGetListCommand()
        {
            // Raised first so a sync started during the reload is turned away.
            IsRunning = true;

            CollectionList.Clear();

            using (var conn = new Database().GetConnection())
            {
                // Filters by the current user's unit, the Synced flag and the selected month and
                // year; Year is held as text and converted here.
                var list = Collection.GetCollections(conn, App.CurrentUser.UnitId, Synced, Month, Extensions.ToInt32(Year));

                CollectionList.AddRange(list, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

                OnPropertyChanged("CollectionList");
            }

            // An empty result sets HasNoContent to true, and HasContent is always its opposite.
            HasNoContent = CollectionList.Count == 0 ? true : false;

            HasContent = !HasNoContent;

            IsRunning = false;
        }

        /// <summary>
        /// The identifier must belong to a loaded item; otherwise the method returns without
        /// navigating.
        /// </summary>
        public async void EditCollection(string identifier)
        {
            var item = CollectionList.FirstOrDefault(i => i.Identifier == identifier);

            if (item == null)
                return;

            var page = new CollectionDataPage(item);

            // Navigation goes through the Detail of the main page, so this requires
            // Application.Current.MainPage to be a MainPage.
            await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Accepting sets StatusValidate both on the object and in the database, where OK is
        /// written as 1.
        /// </summary>
        public async void AcceptCollectionExecute(Collection collection)
        {
            if (collection == null)
                return;

            var result = await Application.Current.MainPage.DisplayAlert(
                AppResources.Attention,
                string.Format(AppResources.CollectDuplicateMessage, collection.FormatedTitle),
                AppResources.Yes, AppResources.No);

            if (result)
            {
                using (var conn = new Database().GetConnection())
                {
                    collection.StatusValidate = EStatusColectValidate.OK;
                    conn.Execute("update collections set StatusValidate=1 where Identifier=?", collection.Identifier);
                }
            }

            // The reload runs whether or not the user accepted, replacing the items in
            // CollectionList with fresh ones from the database.
            ExecuteGetListCommand();
        }

        public async void EditInstrumentExecute(Collection collection)
        {
            // Cancelling returns the Cancel text, which matches neither branch below, so nothing
            // happens.
            var option = await Application.Current.MainPage.DisplayActionSheet(
                string.Format(AppResources.InstrumentDuplicateTitle, collection.FormatedTitle),
                AppResources.Cancel,
                null,
                AppResources.EditLocalInstrumet,
                AppResources.ReplaceInstrument);

            if (option == AppResources.EditLocalInstrumet)
            {
                // Editing the local instrument needs the collection to carry one; with no
                // instrument this choice does nothing.
                if (collection.Instrument != null)
                {
                    var page = new InstrumentDataPage(collection.Instrument);

                    await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
                }
                   
            }
            else if (option == AppResources.ReplaceInstrument)
            {
                // Replacing the instrument opens a page built from the whole collection, not only
                // its instrument.
                var page = new ReviseInstrumentBandsPage(collection);
                await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
            }
        }

        public async void RemoveCollection(string identifier)
        {
            var item = CollectionList.FirstOrDefault(i => i.Identifier == identifier);

            if (item == null)
                return;

            // A synced collection is named by its server-assigned FinalCode; before sync FinalCode
            // is blank and the local Code is shown.
            var code = string.IsNullOrWhiteSpace(item.FinalCode) ? item.Code : item.FinalCode;

            var result = await Application.Current.MainPage.DisplayAlert(AppResources.Remove, string.Format(AppResources.RemoveCollection, code), AppResources.Remove, AppResources.Cancel);

            if (result)
            {
                // Removed from the bound list at once; in the database the row is only flagged
                // Removed, not deleted.
                CollectionList.Remove(item);

                using (var conn = new Database().GetConnection())
                {
                    conn.Execute("update collections set Removed=1 where Identifier=?", item.Identifier);
                    // Same recount as after a sync, so the removed collection no longer counts
                    // toward the instrument's Collections value.
                    conn.Execute("update instruments set Collections=(select count(Identifier) from collections where InstrumentIdentifier=? and Removed=0 and IsSynced=0) where Identifier=?", item.Instrument.Identifier, item.Instrument.Identifier);
                }
            }

            // Reloads even when the user cancels the removal.
            ExecuteGetListCommand();
        }
        #endregion
    }
}
