/*
 * Drives the app headlessly through sign-in, sign-up, password reset, the card checks, client
 * choice, terms, menu navigation, the dashboard and help. The tests tap and type by element name,
 * answer alerts by button text, and check two things: what the screen shows and what the API's
 * in-memory store recorded. Sessions come from TestSession and are disposed when their using block
 * ends. Some tests change the shared store under a lock while the app runs, then wait for the UI
 * to catch up. The small helpers read labels on the UI thread, wait for a page type, open a menu
 * item, and restart the app on the same device folder.
 */
using System;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Views.Client;
using PRIBETRO.App.Views.User;
using PRIBETRO.Stubs.Api;
using PRIBETRO.Stubs.Host;
using Xamarin.Forms;
using Xunit;
using Entry = Xamarin.Forms.Entry;
using IndexPage = PRIBETRO.App.Views.Index.Index;

namespace PRIBETRO.App.Tests
{
    /// <summary>
    /// Sign-in, account, menu and dashboard jobs, from the app's start in the headless Host.
    /// </summary>
    public class StartAccountTests
    {
        /// <summary>
        /// Logins typed as bare digits; the app shows them masked, so Maria's login reads as
        /// 529.982.247-25 in the sign-in field and the menu.
        /// </summary>
        const string Maria = "52998224725", Joao = "11144477735";

        /// <summary>
        /// Reads the text inside OnMain so the control is only touched on the UI thread.
        /// </summary>
        static string Label(AppSession app, string name) => app.OnMain(() => app.Find<Label>(name).Text);

        /// <summary>
        /// Polls with WaitUntil instead of checking once, because some navigations finish after the
        /// tap returns; it yields false if the page never appears in time.
        /// </summary>
        static bool Shows<T>(AppSession app) => app.WaitUntil(() => app.CurrentPage is T);

        static void Menu(AppSession app, string item)
        {
            // Menu items can only be tapped once the flyout is open; after sign-out OpenMenu
            // throws InvalidOperationException instead.
            app.OpenMenu();
            app.Tap(item);
        }

        /// <summary>The same device (folder) started again, as when the user opens the app another day.</summary>
        static AppSession Restart(AppSession app)
        {
            // The old session is disposed before a new one starts. ResetStatics empties static
            // state as a new process would, but the PRIBETRO_DATA folder set by the earlier Start
            // is kept, so whatever the first run stored is still there.
            app.Dispose();
            TestSession.ResetStatics();
            return AppSession.Start();
        }

        [Fact]
        public void WelcomeGoesStraightToSignInOnceAUserIsStored()
        {
            // Signing in stores the user in the device folder, which the restarted app then reads
            // back.
            var app = TestSession.SignedIn();
            using (app = Restart(app))
            {
                Assert.True(Shows<SignIn>(app));
                Assert.Equal("529.982.247-25", app.OnMain(() => app.Find<Entry>("txtLogin").Text));
                // No back arrow is rendered on the prefilled sign-in page.
                Assert.DoesNotContain("arrowLeftPrimary", app.Render());
            }
        }

        [Fact]
        public void FirstSignInRegistersTheDeviceThenSignsInAndFillsTheMenu()
        {
            using (var app = TestSession.Start())
            {
                // The first sign-in on a new device only registers it: the store gets exactly one
                // authorization for this login, and an alert asks the user to tap again.
                app.Tap("btnSignIn");
                app.Type("txtLogin", Maria);
                app.Type("txtPwd", "senha123");
                app.Tap("btnLogin");
                Assert.Contains("Aparelho autorizado", app.Alert);
                Assert.Equal(Maria, ApiServer.Store.DeviceAuthorizations.Single().Login);
                app.Answer("OK");

                // The second tap really signs in, and with two person groups the app stops on
                // Client instead of the dashboard.
                app.Tap("btnLogin");
                Assert.IsType<Client>(app.CurrentPage);
                Assert.Equal("Maria Silva Souza", LoginProvider.Name);
                Assert.Equal(2, LoginProvider.PersonGroups.Count);
                app.OpenMenu();
                var menu = app.Render();
                Assert.Contains("Maria Silva Souza", menu);
                Assert.Contains("529.982.247-25", menu);
            }
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            // No group is picked because the sign-in fails. SignedIn has already answered the
            // device alert and tapped again, so the open alert comes from that second attempt.
            using (var app = TestSession.SignedIn(password: "errada1", group: null))
            {
                Assert.Contains("CPF ou senha inválidos.", app.Alert);
                app.Answer("OK");
                Assert.IsType<SignIn>(app.CurrentPage);
            }
        }

        [Fact]
        public void FirstAccessChangesThePasswordAndTheNextSignInHidesTheStatement()
        {
            using (var app = TestSession.SignedIn(Joao, "654321", group: null))
            {
                // This user's second tap reports a first access, and answering OK opens
                // FirstAccess.
                Assert.Contains("primeiro acesso", app.Alert);
                app.Answer("OK");
                Assert.IsType<FirstAccess>(app.CurrentPage);
                // Backing out of FirstAccess must re-enable the sign-in button and fields, or the
                // user could not try again.
                app.Back();
                Assert.True(app.OnMain(() => app.Find<Button>("btnLogin").IsEnabled && app.Find<StackLayout>("stkLoginInfo").IsEnabled));
                app.Tap("btnLogin");
                app.Answer("OK");
                app.Type("txtNewPwd", "nova123");
                // A confirmation one character short keeps the save button disabled.
                app.Type("txtNewPwdConfirm", "nova12");
                Assert.False(app.OnMain(() => app.Find<Button>("btnSaveChange").IsEnabled));
                app.Type("txtNewPwdConfirm", "nova123");
                app.Tap("btnSaveChange");
                Assert.True(Shows<IndexPage>(app));
                // The new password reaches the store, and the user lands on the dashboard.
                Assert.Equal("nova123", ApiServer.Store.FindUser(Joao).Password);
                app.OpenMenu();
                // The statement item stays hidden for this user, both right after the change and
                // on the next sign-in.
                Assert.DoesNotContain("Extrato", app.Render());
                Assert.Contains("111.444.777-35", app.Render());

                // Sair asks for confirmation; after Sim the sign-in page comes back.
                Menu(app, "Sair");
                app.Answer("Sim");
                app.Type("txtLogin", Joao);
                app.Type("txtPwd", "nova123");
                app.Tap("btnLogin");
                // This time no device alert needs answering, so the device registration outlives
                // the sign-out.
                Assert.True(Shows<IndexPage>(app));
                app.OpenMenu();
                Assert.Contains("Souza Comércio de Alimentos Ltda", app.Render());
                Assert.DoesNotContain("Extrato", app.Render());
            }
        }

        [Fact]
        public void PasswordResetSendsANewPasswordBySmsAndReturnsToSignIn()
        {
            using (var app = TestSession.Start())
            {
                app.Tap("btnSignIn");
                app.Tap("passwordForgeted");
                app.Type("txtTaxNumber", Maria);
                app.Tap("btnPasswordReset");
                Assert.IsType<SMSStatusPage>(app.CurrentPage);
                var user = ApiServer.Store.FindUser(Maria);
                // The SMS carries the user's new stored password, and the reset does not set
                // WasPwdChanged.
                Assert.Equal(user.Password, ApiServer.Store.SentMessages.Last().Code);
                Assert.False(user.WasPwdChanged);
                app.Tap("btnBackToLogin");
                Assert.IsType<SignIn>(app.CurrentPage);
            }
        }

        /// <summary>New account from the SMS transfer's token, with the phone in the picked country.</summary>
        static AppSession SignUpBySms(string country, string phone)
        {
            var app = TestSession.Start();
            app.Tap("btnNewUser");
            app.Tap("btnSMSTransfer");
            // A token the API accepts opens SignUp for a new account.
            app.Type("txtToken", "482915");
            app.Tap("btnValidateToken");
            Assert.IsType<SignUp>(app.CurrentPage);
            // Prefix opens CountryCodes; tapping a country name returns to SignUp with that
            // country's code applied.
            app.Tap("Prefix");
            Assert.IsType<CountryCodes>(app.CurrentPage);
            app.Tap(country);
            app.Type("txtName", "Carla Nunes");
            app.Type("txtTaxNumber", "39053344705");
            app.Type("txtPhoneNumber", phone);
            app.Tap("btnCreateAccount");
            // Account creation ends on SMSStatusPage, and the caller owns and disposes the
            // returned session.
            Assert.IsType<SMSStatusPage>(app.CurrentPage);
            return app;
        }

        [Fact]
        public void NewAccountBySmsCreatesTheUserAndCreditsTheWaitingTransfer()
        {
            using (var app = SignUpBySms("Brasil", "11988887777"))
            {
                var user = ApiServer.Store.FindUser("39053344705");
                // The picked country's code is put before the typed number, so 11988887777 is
                // stored as 5511988887777.
                Assert.Equal("5511988887777", user.PhoneNumber);
                var group = user.Groups.Single().PersonGroupId;
                // The new user's single group holds the 150.00 waiting from the transfer.
                Assert.Equal(150.00m, ApiServer.Store.Accounts.Single(a => a.PersonGroupId == group).Balance);
                app.Tap("btnBackToLogin");
                Assert.IsType<SignIn>(app.CurrentPage);
                // Going back to sign-in prefills the new user's masked CPF.
                Assert.Equal("390.533.447-05", app.OnMain(() => app.Find<Entry>("txtLogin").Text));
            }
        }

        [Fact]
        public void NewAccountSendsThePickedCountrysCode()
        {
            using (var app = SignUpBySms("Estados Unidos", "2025550123"))
            {
                // The code 1 is prefixed in the same way, giving 12025550123, and the confirming
                // SMS goes to that same number.
                Assert.Equal("12025550123", ApiServer.Store.FindUser("39053344705").PhoneNumber);
                Assert.Equal("12025550123", ApiServer.Store.SentMessages.Last().To);
            }
        }

        [Fact]
        public void ReceivedCardBranchOpensTheCardPagesAndAKnownHolderIsSentToSignIn()
        {
            using (var app = TestSession.Start())
            {
                app.Tap("btnNewUser");
                app.Tap("btnReceivedCard");
                Assert.IsType<ReceivedToken>(app.CurrentPage);
                app.Tap("btnReceiveToken");
                Assert.IsType<PRIBETRO.App.Views.Card.CardTokenValidator>(app.CurrentPage);
                // Back leaves CardTokenValidator for ReceivedToken, so the other branch can be
                // tried.
                app.Back();
                app.Tap("btnDidntReceiveToken");
                Assert.IsType<PRIBETRO.App.Views.Card.CardVerification>(app.CurrentPage);
                app.Type("txtCPF", Maria);
                app.Type("txtBarcode", "400100103");
                app.Type("txtCellphone", "11987654321");
                // A card check with the CPF of a user who already has a login leads to
                // UserHasLogin instead of sign-up.
                app.Tap("btnCheck");
                Assert.IsType<UserHasLogin>(app.CurrentPage);
                app.Tap("btnGoToLogin");
                Assert.IsType<SignIn>(app.CurrentPage);
                Assert.Equal("529.982.247-25", app.OnMain(() => app.Find<Entry>("txtLogin").Text));
            }
        }

        [Fact]
        public void ClientSearchPicksTheCompanyAndTheDashboardShowsIt()
        {
            // With no group given, the session stays on Client.
            using (var app = TestSession.SignedIn(group: null))
            {
                // Typing part of a tax number filters the list down to a single company.
                app.Type("accountSearch", "11222");
                Assert.Equal(1, app.OnMain(() => app.Find<ListView>("listViewClient").ItemsSource.Cast<object>().Count()));
                app.Tap("Souza Comércio de Alimentos Ltda");
                Assert.True(Shows<IndexPage>(app));
                // Picking it sets the current group id to 2. The balance then loads asynchronously
                // in pt-BR currency format, R$ 18.750,40, so the test waits for it.
                Assert.Equal(2, LoginProvider.CurrentPersonGroupId);
                Assert.True(app.WaitUntil(() => app.Find<Label>("lblCurrentBalance").Text == "R$ 18.750,40"));
                Assert.Equal("11.222.333/0001-81", Label(app, "lblCurrentTaxNumberPersonGroup"));
            }
        }

        /// <summary>No user path reaches Terms in this build (APP0199 is Garritia, which skips the check), so the
        /// test opens it from Client the way Client does for a group whose terms are not signed.</summary>
        [Fact]
        public void AcceptingTheTermsSignsThemForTheGroup()
        {
            using (var app = TestSession.SignedIn(group: null))
            {
                // Terms(2) is pushed on the UI thread, as Client does for group 2.
                app.OnMain(() => app.CurrentPage.Navigation.PushAsync(new Terms(2)));
                Assert.True(Shows<Terms>(app));
                // The box must be checked before tapping the text accepts the terms, which records
                // a signing time for that group in the store.
                app.Tap("imgCheckbox");
                app.Tap("termsText");
                Assert.True(Shows<IndexPage>(app));
                Assert.NotNull(ApiServer.Store.FindUser(Maria).Groups.Single(g => g.PersonGroupId == 2).TermsSignedAt);
            }
        }

        [Fact]
        public void MenuOpensEachPageAndLogoutReturnsToWelcome()
        {
            using (var app = TestSession.SignedIn())
            {
                // Each menu label is paired with the type name of the page it must open, ending
                // with Início back on the dashboard.
                var pages = new (string Item, string Page)[]
                {
                    ("Extrato", "ExtractOfTheDay"), ("Contas a receber", "BillsToReceiveList"), ("Contas a pagar", "BillsToPayList"),
                    ("Pagamentos", "Payment"), ("Transferência", "TransferMain"), ("Meu Dinheiro", "Money"), ("Ajuda", "Help"), ("Início", "Index")
                };
                foreach (var (item, page) in pages)
                {
                    Menu(app, item);
                    // Any alerts a page raises on opening are answered with their first button
                    // before its type is read.
                    while (app.Alert != null)
                        app.Answer(app.AlertButtons.First());
                    Assert.Equal(page, app.CurrentPage.GetType().Name);
                }

                // TROCAR CONTA goes to Client, where tapping the user's own group picks it again.
                Menu(app, "TROCAR CONTA");
                Assert.IsType<Client>(app.CurrentPage);
                app.Tap("Maria Silva Souza");

                Menu(app, "Sair");
                Assert.Contains("Deseja realmente sair", app.Alert);
                app.Answer("Sim");
                // A user is stored on the device, so the new Welcome goes straight on to SignIn.
                Assert.IsType<Welcome>(app.OnMain(() => App.MasterDetailPage.Detail.Navigation.NavigationStack[0]));
                Assert.IsType<SignIn>(app.CurrentPage);
                // Gestures are off after logout, so the menu cannot be opened without signing in.
                Assert.False(app.OnMain(() => App.MasterDetailPage.IsGestureEnabled));
                Assert.Throws<InvalidOperationException>(() => app.OpenMenu());
            }
        }

        [Fact]
        public void DashboardShowsTheSummaryOpensItsListsAndRefreshesAfterAnAuthorization()
        {
            using (var app = TestSession.SignedIn())
            {
                // Waits for the asynchronous load; the other summary labels are filled by the same
                // load.
                Assert.True(app.WaitUntil(() => app.Find<Label>("lblCurrentBalance").Text == "R$ 12.480,35"));
                Assert.Equal("8", Label(app, "lblQuantityNotAuthorizedBillsToPay"));
                Assert.Equal("R$ 3.686,45", Label(app, "lblValueNotAuthorizedBillsToPay"));
                Assert.Equal("2", Label(app, "lblQuantityNotAuthorizedBillsToReceive"));
                Assert.Equal("R$ 4.150,00", Label(app, "lblValueNotAuthorizedBillsToReceive"));

                foreach (var (tap, page) in new[] { ("stkCurrentBalance", "ExtractOfTheDay"), ("stkBillsToPay", "BillsToPayList"), ("stkBillsToReceive", "BillsToReceiveList") })
                {
                    // The test goes back to Início before each tap, because every summary block
                    // opens its list on top of the dashboard.
                    Menu(app, "Início");
                    app.Tap(tap);
                    Assert.Equal(page, app.CurrentPage.GetType().Name);
                }

                // As AuthorizeTransactions does; the bank settles the payment after the first reload.
                app.OnMain(() =>
                {
                    // A dashboard opened with IsAuthorized true reloads, as it does after an
                    // authorization. OnMain takes a value-returning lambda here, so the lambda
                    // returns 0.
                    PRIBETRO.App.Services.NavigationService.SetMainPage<IndexPage>(new NavigationParam("IsAuthorized", true));
                    return 0;
                });
                // Waiting for full opacity lets the first reload finish before the balance
                // changes. The change then only shows if a later reload follows.
                Assert.True(app.WaitUntil(() => app.Find<StackLayout>("MainContent").Opacity == 1));
                // The store is changed under a lock because the running app's requests use the
                // same store.
                lock (ApiServer.Store)
                    ApiServer.Store.Accounts.Single(a => a.PersonGroupId == 1).Balance -= 100m;
                // 12,480.35 minus 100 gives R$ 12.380,35, which must appear within 12000 ms from
                // the follow-up reload.
                Assert.True(app.WaitUntil(() => app.Find<Label>("lblCurrentBalance").Text == "R$ 12.380,35", 12000));
                // Waits for pending app work to end so that nothing is still running when the
                // session is disposed.
                Assert.True(app.Idle(12000));
            }
        }

        [Fact]
        public void HelpContactsOpenTheirAddresses()
        {
            using (var app = TestSession.SignedIn())
            {
                Menu(app, "Ajuda");
                // Each contact opens a URI, and OpenedUris records them in the order tapped.
                foreach (var name in new[] { "email", "whatsapp", "youtubeUrl" })
                    app.Tap(name);
                Assert.Equal(new[] { "mailto:%20tecnologia@suporte.example", "tel:%200000000001", "https://www.suporte.example/conta-digital" },
                    app.OpenedUris.Select(u => u.AbsoluteUri));
            }
        }

        [Fact]
        public void ExpiredSessionSendsTheUserBackToSignIn()
        {
            using (var app = TestSession.SignedIn())
            {
                // Emptying the sessions makes the app's next API call fail with an invalid-session
                // alert.
                lock (ApiServer.Store)
                    ApiServer.Store.Sessions.Clear();
                Menu(app, "Início");
                Assert.Contains("Sessão inválida", app.Alert);
                app.Answer("OK");
                Assert.IsType<SignIn>(app.CurrentPage);
                // After OK the user is back on SignIn with the menu gesture turned off, as after a
                // logout.
                Assert.False(app.OnMain(() => App.MasterDetailPage.IsGestureEnabled));
            }
        }

        [Theory]
        [InlineData("52998224725", "529.982.247-25", true)]
        [InlineData("529.982.247-24", "529.982.247-24", false)]
        [InlineData("1234567890", "123.456.789-0", false)]
        [InlineData("123.456.789-09", "123.456.789-09", true)]
        public void SignInMasksTheCpfAndChecksItsDigits(string typed, string shown, bool valid)
        {
            // An 11-digit CPF gets the full mask; an already masked one is kept as typed; 10
            // digits give a partial mask and are invalid. Only CPFs whose check digits pass enable
            // Entrar.
            using (var app = TestSession.Start())
            {
                app.Tap("btnSignIn");
                app.Type("txtLogin", typed);
                app.Type("txtPwd", "12345");
                // A five-character password keeps Entrar disabled whatever the CPF is.
                Assert.False(app.OnMain(() => app.Find<Button>("btnLogin").IsEnabled));
                app.Type("txtPwd", "123456");
                Assert.Equal(shown, app.OnMain(() => app.Find<Entry>("txtLogin").Text));
                Assert.Equal(valid, app.OnMain(() => app.Find<Button>("btnLogin").IsEnabled));
                // The button's state matches TaxNumberValidatior run on the masked text.
                Assert.Equal(valid, TextFormatter.TaxNumberValidatior(shown));
                app.Type("txtPwd", "12345");
                Assert.False(app.OnMain(() => app.Find<Button>("btnLogin").IsEnabled));
                app.Type("txtPwd", "123456");
                // Dropping the first character leaves too few digits, e.g. 2998224725, so Entrar
                // goes disabled even with a valid password.
                app.Type("txtLogin", typed.Substring(1));
                Assert.False(app.OnMain(() => app.Find<Button>("btnLogin").IsEnabled));
            }
        }

        [Theory]
        [InlineData("abc12", false)]
        [InlineData("abc123", true)]
        [InlineData("abc-123", false)]
        public void FirstAccessNeedsSixLettersOrDigits(string password, bool enabled)
        {
            using (var app = TestSession.SignedIn(Joao, "654321", group: null))
            {
                // SignedIn leaves the first-access alert open, and answering it opens FirstAccess.
                app.Answer("OK");
                app.Type("txtNewPwd", password);
                app.Type("txtNewPwdConfirm", password);
                // Five characters fail, six letters or digits pass, and a hyphen fails.
                Assert.Equal(enabled, app.OnMain(() => app.Find<Button>("btnSaveChange").IsEnabled));
            }
        }

        [Fact]
        public void RememberMeUnchecksOnTheFirstTapAndThenForgetsTheLogin()
        {
            using (var app = TestSession.SignedIn())
            {
                Menu(app, "Sair");
                app.Answer("Sim");
                // After logout the remembered login is prefilled.
                Assert.Equal("529.982.247-25", app.OnMain(() => app.Find<Entry>("txtLogin").Text));
                // A single tap on the remember row unchecks it, which the render shows by swapping
                // the image.
                app.Tap("stackRememberUser");
                Assert.Contains("<img rememberUserUnchecked>", app.Render());
                Assert.DoesNotContain("rememberUserChecked", app.Render());
                app.Type("txtPwd", "senha123");
                app.Tap("btnLogin");
                // Signing in with it unchecked removes UserLogged from the application properties,
                // so the login is no longer kept.
                Assert.False(app.OnMain(() => Application.Current.Properties.ContainsKey("UserLogged")));
            }
        }
    }
}
