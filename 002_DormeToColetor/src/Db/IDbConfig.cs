namespace DormeTo.Coletor.Db
{
    /// <summary>
    /// Given by the platform through DependencyService: the folder that holds database.db3.
    /// </summary>
    public interface IDbConfig
    {
        string DBPath { get; }
    }
}
