namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// The server's answer for one posted collection.
    /// </summary>
    public enum ECollectionSyncStatus
    {
        OK = 0,
        CollectionSaveFailure = 1,
        InstrumentCodeDuplicate = 2,
        InstrumentSaveFailure = 3
    }
}
