/*
 * Empty repository contract; CollectionDataViewModel resolves its implementation through
 * DependencyService.
 */
namespace DormeTo.Coletor.Repositories
{
    public interface ICollectionDatasRepository
    {
    }
}
