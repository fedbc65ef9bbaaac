using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using Xamarin.Essentials;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class ApiSyncTests
    {
        [Fact]
        public void IsOnlineTellsAServerUpFromAServerDownAndNoNetwork()
        {
            using (new AppSession())
            {
                Assert.Equal(EConnection.OK, new ApiSync().IsOnline());

                Connectivity.NetworkAccess = NetworkAccess.None;
                Assert.Equal(EConnection.InternetOffline, new ApiSync().IsOnline());
            }
            using (new AppSession(serverUp: false))
                Assert.Equal(EConnection.ApiOffline, new ApiSync().IsOnline());
        }
    }
}
