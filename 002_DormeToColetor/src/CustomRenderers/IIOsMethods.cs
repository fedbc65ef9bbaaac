namespace DormeTo.Coletor.CustomRenderers
{
    /// <summary>
    /// iOS services reached through DependencyService.
    /// </summary>
    public interface IIOsMethods
    {
        object GetBuildVersionCode();
    }
}
