using System.Threading.Tasks;

namespace DormeTo.Coletor.Abstractions
{
    /// <summary>
    /// A view model that its page initialises when it appears.
    /// </summary>
    public interface IInitialize
    {
        Task InitializeAsync();
    }

    /// <summary>
    /// A view model shared by the tabs of one page, initialised for the tab that appears.
    /// </summary>
    public interface IInitializeTab
    {
        Task InitializeAsync(int tabIndex);
    }

    public interface IDialogService
    {
    }
}
