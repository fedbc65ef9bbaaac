/*
 * Carries a collection's identifier and code together with its sync status value.
 */
using DormeTo.Coletor.Enums;

namespace DormeTo.Coletor.Model
{
    public class CollectionReturn
    {
        public string Identifier { get; set; }
        public string Code { get; set; }
        public ECollectionSyncStatus Status { get; set; }
    }
}
