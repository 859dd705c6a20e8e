/*
 * Checks that a fresh app opens on Welcome and that its sign-in button leads to SignIn.
 */
using PRIBETRO.App.Views.User;
using Xunit;

namespace PRIBETRO.App.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnWelcomeAndSignInOpensSignIn()
        {
            using (var app = TestSession.Start())
            {
                Assert.IsType<Welcome>(app.CurrentPage);
                app.Tap("btnSignIn");
                Assert.IsType<SignIn>(app.CurrentPage);
            }
        }
    }
}
