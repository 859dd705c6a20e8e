using System;
using System.Collections;
using System.IO;
using System.Reflection;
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
            ResetStatics();
            return AppSession.Start();
        }

        /// <summary>
        /// A new app process starts with the app's static state empty: the subscription flags, the pages
        /// NavigationService keeps (they belong to the previous session's menu page), the open-error-alert flag,
        /// the signed-in user, the payment queue and the last token rules.
        /// </summary>
        public static void ResetStatics()
        {
            foreach (var flag in typeof(FilterMessage).GetProperties())
                flag.SetValue(null, false);
            ((IList)typeof(NavigatorHelper).GetField("stack", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            BaseContentPageDisplayStatus.displayAlert = false;
            foreach (var property in typeof(LoginProvider).GetProperties())
                property.SetValue(null, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            Views.Payment.Finalization.PaymentItems = new Models.Payment.PaymentItemsModel();
            Views.Payment.Payment.JsonCheckAutomaticAuthorization = null;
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
