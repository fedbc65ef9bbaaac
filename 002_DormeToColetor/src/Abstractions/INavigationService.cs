/*
 * Declares page navigation: push a page, pop, or pop back to the root. A push or pop may carry a
 * dictionary of named values, and a separate pair of methods reads or replaces that dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DormeTo.Coletor.Abstractions
{
    public interface INavigationService
    {
        Dictionary<string, object> GetParameters();

        void SetParameters(Dictionary<string, object> parameters);

        Task PopAsync(Dictionary<string, object> parameters);

        Task PushAsync(Page page);

        Task PushAsync(Page page, Dictionary<string, object> parameters);

        Task PopToRootAsync();
    }
}
