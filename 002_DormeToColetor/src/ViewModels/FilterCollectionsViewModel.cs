/*
 * Backs a screen that edits a collection filter handed over in the navigation parameters under
 * "Filter". InitializeAsync must run first. It reads that CollectionFilter, turns its sync and
 * status enums into picker strings by their position in the two lists, and copies its dates. The
 * pickers and date fields then change only the view model's own state. The apply command writes
 * the choices back into the same CollectionFilter object, mapping strings to enums by comparing
 * them with the resource texts, and pops the page with that object under the same key.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    public class FilterCollectionsViewModel : BaseViewModel, IInitialize
    {
        private readonly INavigationService _navigationService;
        private string _selectedSyncStatus;
        private string _selectedStatus;
        private DateTime? _startDate;
        private DateTime? _endDate;

        /// <summary>
        /// Item order is relied on: SetSelectedSyncStatus selects index 0, 1 or 2 for All, Sync and
        /// NotSync, and clearing the filters picks index 0.
        /// </summary>
        public ObservableCollection<string> SyncStatusList { get; set; }
        public ObservableCollection<string> StatusList { get; set; }

        public string StartDateText
        {
            // Shows the NoneSelected text while no date is set, otherwise the date in the
            // DateFormat resource pattern.
            get => !StartDate.HasValue ? AppResources.NoneSelected : StartDate.Value.ToString(AppResources.DateFormat);
        }

        public string EndDateText
        {
            get => !EndDate.HasValue ? AppResources.NoneSelected : EndDate.Value.ToString(AppResources.DateFormat);
        }

        public string SelectedSyncStatus
        {
            get => _selectedSyncStatus;
            set => SetProperty(ref _selectedSyncStatus, value);
        }

        public string SelectedStatus
        {
            get => _selectedStatus;
            set => SetProperty(ref _selectedStatus, value);
        }

        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                SetProperty(ref _startDate, value);
                // StartDateText is computed from StartDate, so its change must be raised here. It
                // is raised even when SetProperty found an equal value.
                OnPropertyChanged(nameof(StartDateText));
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                SetProperty(ref _endDate, value);
                OnPropertyChanged(nameof(EndDateText));
            }
        }

        public CollectionFilter Filter { get; set; }

        /// <summary>
        /// Each read of these command properties builds a new Command instance.
        /// </summary>
        public ICommand ClearStartDateCommand => new Command(ExecutedClearStartDateCommand);
        public ICommand ClearEndDateCommand => new Command(ExecutedClearEndDateCommandCommand);

        public ICommand ApplyFilterCommand => new Command(ExecutedApplyFilterCommand);
        public ICommand ClearFiltersCommand => new Command(ExecutedClearFiltersCommand);

        public FilterCollectionsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            SyncStatusList = new ObservableCollection<string>
            {
                AppResources.All,
                AppResources.TxtOnlySynced,
                AppResources.TxtOnlyNotSynced
            };

            StatusList = new ObservableCollection<string>
            {
                AppResources.All,
                AppResources.TxtOnlyFinished,
                AppResources.TxtOnlyInProgress
            };
        }

        public async Task InitializeAsync()
        {
            IsBusy = true;

            // The caller must supply a CollectionFilter under "Filter". A missing key throws from
            // the indexer, and a value of another type leaves Filter null, so the lines below
            // throw.
            Filter = _navigationService.GetParameters()["Filter"] as CollectionFilter;

            SetSelectedSyncStatus();
            SetSelectedStatus();
            StartDate = Filter.StartDate;
            EndDate = Filter.EndDate;

            IsBusy = false;
        }

        private void ExecutedClearStartDateCommand()
        {
            StartDate = null;
        }

        private void ExecutedClearEndDateCommandCommand()
        {
            EndDate = null;
        }

        // Every field back to its first item, and no dates.
        private void ExecutedClearFiltersCommand()
        {
            SelectedSyncStatus = SyncStatusList[0];
            SelectedStatus = StatusList[0];
            StartDate = null;
            EndDate = null;
        }


        private async void ExecutedApplyFilterCommand()
        {
            await ApplyFilterAsync();
        }

        private void SetSelectedSyncStatus()
        {
            int index = 0;

            // An enum value not listed keeps index 0, so it shows as All. Example: NotSync gives
            // index 2, the TxtOnlyNotSynced item.
            switch (Filter.SyncStatus)
            {
                case ESyncStatus.All:
                    index = 0;
                    break;
                case ESyncStatus.Sync:
                    index = 1;
                    break;
                case ESyncStatus.NotSync:
                    index = 2;
                    break;
            }

            SelectedSyncStatus = SyncStatusList[index];
        }

        private void SetSelectedStatus()
        {
            int index = 0;

            switch (Filter.Status)
            {
                case ECollectionStatus.All:
                    index = 0;
                    break;
                case ECollectionStatus.Finished:
                    index = 1;
                    break;
                case ECollectionStatus.InProgress:
                    index = 2;
                    break;
            }

            SelectedStatus = StatusList[index];
        }

        private async Task ApplyFilterAsync()
        {
            // Writes into the object received in InitializeAsync, so the instance the caller
            // passed is changed in place.
            Filter.SyncStatus = GeSyncStatus();
            Filter.Status = GetStatus();
            Filter.StartDate = StartDate;
            Filter.EndDate = EndDate;

            // nameof(Filter) is "Filter", the same key InitializeAsync reads.
            var parameters = new Dictionary<string, object> {
                { nameof(Filter), Filter }
            };

            await _navigationService.PopAsync(parameters);
        }

        private ESyncStatus GeSyncStatus()
        {
            // The selection is compared with the resource texts. Any other value, including null
            // or the All text, maps to ESyncStatus.All.
            if (SelectedSyncStatus == AppResources.TxtOnlySynced)
                return ESyncStatus.Sync;

            if (SelectedSyncStatus == AppResources.TxtOnlyNotSynced)
                return ESyncStatus.NotSync;

            return ESyncStatus.All;
        }
        private ECollectionStatus GetStatus()
        {
            // Same mapping as GeSyncStatus: null or unmatched text gives ECollectionStatus.All.
            if (SelectedStatus == AppResources.TxtOnlyInProgress)
                return ECollectionStatus.InProgress;

            if (SelectedStatus == AppResources.TxtOnlyFinished)
                return ECollectionStatus.Finished;

            return ECollectionStatus.All;
        }

    }
}
