namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Schema version of the local database, kept in Configuration.DbVersion.
    /// </summary>
    public enum EDbVersion
    {
        V1 = 1
    }
}
