/*
 * Status choice for the collections filter; All adds no chip.
 */
namespace DormeTo.Coletor.ViewModels
{
    public enum ECollectionStatus
    {
        All,
        InProgress,
        Finished
    }
}
