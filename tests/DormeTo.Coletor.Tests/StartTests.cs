using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class StartTests
    {
        [Fact]
        public void AnEmptyDataFolderStartsOnTheLoginScreen()
        {
            using (var session = new AppSession())
            {
                var screen = session.Screen.Screen();

                Assert.Contains("Log in ==", screen);
                Assert.Contains("[LOG IN]", screen);
            }
        }

        [Fact]
        public void SigningInDownloadsTheDataAndOpensTheMenu()
        {
            using (var session = new AppSession())
            {
                Assert.Contains("== Service orders ==", session.SignIn());
                var menu = session.Screen.Menu();

                Assert.Contains("Ana", menu);
                Assert.Contains("LabCal Campinas", menu);
            }
        }
    }
}
