/*
 * Wraps the navigation stack of the main page's Detail area and carries one dictionary of
 * parameters between pages. Each push or pop overwrites the stored parameters, null included, and
 * the next page reads them through GetParameters, which never returns null.
 */
using DormeTo.Coletor.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DormeTo.Coletor.Services
{
    public class NavigationService : INavigationService
    {
        private Dictionary<string, object> NavigationParameters { get; set; }

        /// <summary>
        /// Resolved on every access, so it always uses the current Detail stack; it requires the
        /// main page to be a MainPage.
        /// </summary>
        private INavigation Navigation =>
                (Application.Current.MainPage as MainPage).Detail.Navigation;

        public Dictionary<string, object> GetParameters()
        {
            return NavigationParameters ?? new Dictionary<string, object>();
        }

        public void SetParameters(Dictionary<string, object> parameters)
        {
            NavigationParameters = parameters;
        }

        public async Task PopAsync()
        {
            // Passing null clears any parameters left by an earlier call.
            await PopAsync(null);
        }

        public async Task PopAsync(Dictionary<string, object> parameters)
        {
            NavigationParameters = parameters;
            await Navigation.PopAsync();
        }

        public async Task PushAsync(Page page)
        {
            await PushAsync(page, null);
        }

        public async Task PushAsync(Page page, Dictionary<string, object> parameters)
        {
            NavigationParameters = parameters;
            await Navigation.PushAsync(page);
        }

        public async Task PopToRootAsync()
        {
            // Unlike push and pop, this leaves the stored parameters untouched.
            await Navigation.PopToRootAsync();
        }
    }
}
