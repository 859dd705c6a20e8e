using System;
using System.Collections;
using System.Reflection;
using System.IO;
using PRIBETRO.App.Code;
using PRIBETRO.Stubs.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIBETRO.App.Tests
{
    /// <summary>
    /// Starts the app through the headless Host with a fresh Api stand-in and a fresh device folder.
    /// </summary>
    public static class TestSession
    {
        public static AppSession Start()
        {
            var data = Path.Combine(Path.GetTempPath(), "pribetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("PRIBETRO_DATA", data);
            // The app keeps its message subscriptions, the pages built for the detail area and the
            // signed-in user in statics; each test starts a new app in the same process.
            foreach (var flag in typeof(FilterMessage).GetProperties())
                flag.SetValue(null, false);
            var built = typeof(NavigatorHelper).GetField("stack", BindingFlags.NonPublic | BindingFlags.Static);
            ((IList)built.GetValue(null)).Clear();
            LoginProvider.SetSocialSecurity(null);
            LoginProvider.SetLoginToken(null);
            return AppSession.Start();
        }

        /// <summary>
        /// Signs in from Welcome as a user does: the first sign-in on a device registers it, then
        /// the user taps Entrar again and, with several person groups, picks one on Client.
        /// </summary>
        public static AppSession SignedIn(string cpf = "52998224725", string password = "senha123", string group = "Maria Silva Souza")
        {
            var app = Start();
            app.Tap("btnSignIn");
            app.Type("txtLogin", cpf);
            app.Type("txtPwd", password);
            app.Tap("btnLogin");
            if (app.Alert != null)
            {
                app.Answer("OK");
                app.Tap("btnLogin");
            }
            if (group != null)
                app.Tap(group);
            return app;
        }
    }
}
