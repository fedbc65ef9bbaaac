namespace DormeTo.Coletor.CustomRenderers
{
    /// <summary>
    /// Android services the shared pages call through DependencyService.
    /// </summary>
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
