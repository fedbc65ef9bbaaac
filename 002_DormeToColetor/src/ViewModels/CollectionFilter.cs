using System;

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
    }
}
