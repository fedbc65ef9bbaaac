using System;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// The filter of the collections list, handed between CollectionsViewModel and
    /// FilterCollectionsViewModel as the "Filter" navigation parameter.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CollectionFilter
    {
        public ESyncStatus SyncStatus { get; set; }
        public ECollectionStatus Status { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        // The texts of the list's filter chips (CollectionsPage.Layout); blank hides a chip.
        public string SyncStatusText => SyncStatus == ESyncStatus.Sync ? AppResources.TxtOnlySynced : SyncStatus == ESyncStatus.NotSync ? AppResources.TxtOnlyNotSynced : null;
        public string StatusText => Status == ECollectionStatus.Finished ? AppResources.TxtOnlyFinished : Status == ECollectionStatus.InProgress ? AppResources.TxtOnlyInProgress : null;
        public string StartDateText => StartDate.HasValue ? $"{AppResources.LblCollectedAfter} {StartDate.Value.ToString(AppResources.DateFormat)}" : null;
        public string EndDateText => EndDate.HasValue ? $"{AppResources.LblCollectedUntil} {EndDate.Value.ToString(AppResources.DateFormat)}" : null;
        public bool HasFilter => SyncStatusText != null || StatusText != null || StartDate.HasValue || EndDate.HasValue;
    }
}
