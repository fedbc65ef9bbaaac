/*
 * Stand-in for Xamarin.CommunityToolkit, which no registry serves: the one type the app uses,
 * ObservableRangeCollection<T>, handing on to the served Refractored.MvvmHelpers. The other
 * namespaces the app imports exist here with nothing the app uses.
 */
using System.Collections.Generic;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.Effects
{
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    internal static class NamespaceMarker { }
}
