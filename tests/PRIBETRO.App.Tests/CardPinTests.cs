/*
 * Drives the app's card screens end to end and checks both what the pages show and what
 * ApiServer.Store holds afterwards. Each test opens an AppSession, either signed in or started
 * fresh for the path without a login. It then taps and types into named controls and answers each
 * alert as it appears. Helpers bundle the repeated steps: reaching the card list, answering the
 * success alert, filling the verification form and setting a first card PIN. The offline PIN is
 * checked in a SQLite file under the PRIBETRO_DATA directory, not in the store.
 */
using System;
using System.IO;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Views.Card;
using PRIBETRO.App.Views.Money;
using PRIBETRO.App.Views.Money.Card;
using PRIBETRO.App.Views.Money.Cards;
using PRIBETRO.App.Views.Money.Cards.ChangePinCard;
using PRIBETRO.App.Views.OfflinePIN;
using PRIBETRO.App.Views.User;
using PRIBETRO.Stubs.Api;
using PRIBETRO.Stubs.Host;
using CreatePassword = PRIBETRO.App.Views.Money.Cards.CardBinding.CreatePassword;
using Entry = Xamarin.Forms.Entry;
using Xamarin.Forms;
using Xunit;

namespace PRIBETRO.App.Tests
{
    /// <summary>
    /// Cards (menu → Meu Dinheiro → Cartões), the cards received by post and the offline PIN.
    /// </summary>
    public class CardPinTests
    {
        /// <summary>
        /// Single throws when no card, or more than one card, carries the identifier, so the test
        /// fails at once if the seeded data changes.
        /// </summary>
        static Stubs.Api.Card StoredCard(string identifier) => ApiServer.Store.Cards.Single(c => c.IdentifierCard == identifier);

        /// <summary>
        /// Reads the code of the most recent message the stub recorded. Last throws on an empty
        /// list, so use this only after a step that sends a code, such as Verificar or confirming
        /// the card form.
        /// </summary>
        static string LastCode => ApiServer.Store.SentMessages.Last().Code;

        /// <summary>Signed in as Maria, on her card list.</summary>
        static AppSession CardList()
        {
            // The caller owns the returned session; every test wraps it in a using block so it is
            // disposed.
            var app = TestSession.SignedIn();
            app.OpenMenu();
            app.Tap("Meu Dinheiro");
            app.Tap("btnCard");
            Assert.IsType<CardList>(app.CurrentPage);
            return app;
        }

        static void AnswerSuccess(AppSession app, string message)
        {
            // The whole alert text is compared: the title "Sucesso", Environment.NewLine, then the
            // message. Any extra text fails the check, and after OK the app must be back on Index.
            Assert.Equal("Sucesso" + Environment.NewLine + message, app.Alert);
            app.Answer("OK");
            Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);
        }

        /// <summary>From CardVerification (signed in: CPF already filled) to the page after Verificar.</summary>
        static void VerifyCard(AppSession app, string card, string cpf = null)
        {
            // When signed in, the CPF field is already filled, so callers pass null. The path
            // without a login passes the CPF explicitly.
            if (cpf != null)
                app.Type("txtCPF", cpf);
            app.Type("txtBarcode", card);
            // The phone is typed without a country code. ReceivedNamedCard... expects the SMS to
            // go to the same number with 55 in front.
            app.Type("txtCellphone", "11987654321");
            app.Tap("btnCheck");
        }

        static void CreateCardPin(AppSession app, string pin)
        {
            // The page comes up asynchronously after token validation, so the helper waits for it.
            // Asserting WaitUntil's result turns a timeout into a failure instead of a later,
            // unclear one.
            Assert.True(app.WaitUntil(() => app.CurrentPage is CreateCardPassword));
            // This page uses txtNewPwd fields and btnSaveChange, unlike ChangePinCardForm, which
            // uses txtNewPin and btnChangePinCard.
            app.Type("txtNewPwd", pin);
            app.Type("txtNewPwdConfirm", pin);
            app.Tap("btnSaveChange");
            AnswerSuccess(app, "Senha do cartão cadastrada com sucesso.");
        }

        [Fact]
        public void CardListShowsEachCardWithTheActionsItsStatusAllows()
        {
            using (var app = CardList())
            {
                // Each entry is labelled with the card's last four digits and its status text. The
                // same labels are tapped below to open a card.
                var screen = app.Render();
                Assert.Contains("Final 4821 - Ativo", screen);
                Assert.Contains("Final 7314 - Aguardando ativação", screen);

                app.Tap("Final 4821 - Ativo");
                screen = app.Render();
                // Action buttons appear in the render in brackets, and which ones appear depends
                // on status. An active card offers block and PIN change, a blocked card offers
                // unblock, and a card awaiting activation offers activation and PIN registration.
                Assert.Contains("[Bloqueio]", screen);
                Assert.Contains("[Alteração de senha]", screen);
                Assert.DoesNotContain("[Desbloqueio]", screen);
                Assert.DoesNotContain("[Ativação]", screen);

                app.Back();
                app.Tap("Final 5930 - Bloqueado");
                Assert.Contains("[Desbloqueio]", app.Render());
                Assert.DoesNotContain("[Bloqueio]", app.Render());

                app.Back();
                app.Tap("Final 7314 - Aguardando ativação");
                Assert.Contains("[Ativação]", app.Render());
                Assert.Contains("[Cadastro de senha]", app.Render());
            }
        }

        [Fact]
        public void ActivatedCardGetsItsFirstPin()
        {
            using (var app = CardList())
            {
                app.Tap("Final 7314 - Aguardando ativação");
                app.Tap("btnActivateCard");
                var form = Assert.IsType<ChangePinCardForm>(app.CurrentPage);
                Assert.Equal("Cadastro de senha", form.Title);
                // A card awaiting activation has no PIN yet, so the form must not render a
                // current-PIN field.
                Assert.DoesNotContain("#txtCurrentPin", app.Render());

                app.Type("txtNewPin", "4455");
                app.Type("txtConfirmNewPin", "4455");
                app.Tap("btnChangePinCard");
                AnswerSuccess(app, "Senha do cartão cadastrada com sucesso.");
                // Activation and the first PIN are stored together: Status becomes 1 and Pin holds
                // the typed value.
                Assert.Equal(1, StoredCard("400100103").Status);
                Assert.Equal("4455", StoredCard("400100103").Pin);
            }
        }

        [Fact]
        public void BlockingACardTakesAReasonAndItsPin()
        {
            using (var app = CardList())
            {
                app.Tap("Final 4821 - Ativo");
                app.Tap("btnBlockCard");
                // Tapping the reason text chooses the block reason, which is checked against
                // CardActionReasonCode.Stolen at the end.
                app.Tap("Roubo");
                Assert.IsType<CardAuth>(app.CurrentPage);

                app.Type("txtPwd", "9999");
                app.Tap("btnUnlockConfirm");
                // After a wrong PIN the page stays on CardAuth, so the correct PIN can be typed
                // into the same field, and the stored card stays unblocked.
                Assert.Contains("Não foi possível bloquear o cartão. Senha do cartão incorreta.", app.Alert);
                app.Answer("OK");
                Assert.False(StoredCard("400100101").IsBlocked);

                // This is the card's seeded PIN; the PIN-change test reads the same value from the
                // store.
                app.Type("txtPwd", "1234");
                app.Tap("btnUnlockConfirm");
                AnswerSuccess(app, "Cartão bloqueado com sucesso.");
                Assert.True(StoredCard("400100101").IsBlocked);
                Assert.Equal((int)CardActionReasonCode.Stolen, StoredCard("400100101").BlockReason);
            }
        }

        [Fact]
        public void UnblockingACardTakesItsPin()
        {
            using (var app = CardList())
            {
                app.Tap("Final 5930 - Bloqueado");
                app.Tap("btnUnblockCard");
                Assert.Equal("Desbloqueio", app.CurrentPage.Title);
                app.Type("txtPwd", "2580");
                app.Tap("btnUnlockConfirm");
                AnswerSuccess(app, "Cartão desbloqueado com sucesso.");
                Assert.False(StoredCard("400100102").IsBlocked);
            }
        }

        [Fact]
        public void UnblockStillProcessingShowsTheProcessingPage()
        {
            using (var app = CardList())
            {
                app.Tap("Final 6402 - Bloqueado");
                app.Tap("btnUnblockCard");
                app.Type("txtPwd", "1357");
                app.Tap("btnUnlockConfirm");
                // For this card a correct PIN does not unblock at once. The app shows the
                // processing page, and the store still marks the card as blocked.
                Assert.IsType<IsProcessingCardAction>(app.CurrentPage);
                Assert.Contains("Desbloqueio em processamento", app.Render());
                Assert.True(StoredCard("400100104").IsBlocked);

                // backButton on the processing page goes to Index, not back to the card.
                app.Tap("backButton");
                Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);
            }
        }

        [Fact]
        public void ChangingThePinNeedsTheCurrentOneAndAMatchingConfirmation()
        {
            using (var app = CardList())
            {
                app.Tap("Final 4821 - Ativo");
                app.Tap("btnChangePinCard");
                Assert.Equal("Alteração de senha", app.CurrentPage.Title);
                app.Type("txtCurrentPin", "1234");
                app.Type("txtNewPin", "5678");
                app.Type("txtConfirmNewPin", "5679");
                app.Tap("btnChangePinCard");
                // A confirmation that does not match is reported in the page's label rather than
                // in an alert, and the stored PIN keeps its old value.
                Assert.Equal("As senhas não conferem.", app.Find<Label>("lblErrorMessage").Text);
                Assert.Equal("1234", StoredCard("400100101").Pin);

                // Only the confirmation is retyped; the current and new PIN fields keep their
                // values from the failed attempt.
                app.Type("txtConfirmNewPin", "5678");
                app.Tap("btnChangePinCard");
                AnswerSuccess(app, "Senha do cartão alterada com sucesso.");
                Assert.Equal("5678", StoredCard("400100101").Pin);
            }
        }

        [Fact]
        public void ReceivedNamedCardIsActivatedWithTheSmsCodeAndGetsAPin()
        {
            using (var app = CardList())
            {
                app.Tap("btnCardReceived");
                // For a signed-in user the CPF comes prefilled and formatted with dots and a dash.
                Assert.Equal("529.982.247-25", app.Find<Entry>("txtCPF").Text);
                VerifyCard(app, "400100103");
                Assert.IsType<CardTokenValidator>(app.CurrentPage);
                // From the typed 11987654321 the SMS goes to 5511987654321.
                Assert.Equal("5511987654321", ApiServer.Store.SentMessages.Last().To);

                // The SMS code is taken from the stub's record rather than being fixed, so
                // whatever the server generated is typed back.
                app.Type("txtToken", LastCode);
                app.Tap("btnValidateToken");
                CreateCardPin(app, "2468");
                Assert.Equal(1, StoredCard("400100103").Status);
                Assert.Equal("2468", StoredCard("400100103").Pin);
            }
        }

        [Fact]
        public void CardHolderWithoutLoginActivatesTheCardAndCreatesTheLogin()
        {
            // Starts without signing in. The new-user entry with received card and no token
            // reaches the same verification form, but the CPF must be typed.
            using (var app = TestSession.Start())
            {
                app.Tap("btnNewUser");
                app.Tap("btnReceivedCard");
                app.Tap("btnDidntReceiveToken");
                VerifyCard(app, "400100105", "28643159042");
                Assert.IsType<CardTokenValidator>(app.CurrentPage);
                app.Type("txtToken", LastCode);
                app.Tap("btnValidateToken");

                // With no account for this CPF, token validation leads first to creating the login
                // password and only then to the card PIN page.
                Assert.True(app.WaitUntil(() => app.CurrentPage is CreatePassword));
                Assert.Contains("Rafael Mendes Costa", app.Render());
                app.Type("txtNewPwd", "abc123");
                app.Type("txtNewPwdConfirm", "abc123");
                app.Tap("btnSaveChange");
                Assert.True(app.WaitUntil(() => app.CurrentPage is CreateCardPassword));
                app.Type("txtNewPwd", "13");
                app.Type("txtNewPwdConfirm", "13");
                // A two-digit PIN leaves the save button disabled, so no request can be sent. The
                // button state is read inside app.OnMain.
                Assert.False(app.OnMain(() => app.Find<Button>("btnSaveChange").IsEnabled));
                app.Type("txtNewPwd", "1357");
                app.Type("txtNewPwdConfirm", "1357");
                app.Tap("btnSaveChange");
                Assert.Equal("Sucesso" + Environment.NewLine + "Senha do cartão cadastrada com sucesso.", app.Alert);
                app.Answer("OK");
                // With no session yet, the success alert leads to SignIn instead of Index.
                Assert.IsType<SignIn>(app.CurrentPage);

                Assert.Equal(1, StoredCard("400100105").Status);
                Assert.Equal("1357", StoredCard("400100105").Pin);
                var user = ApiServer.Store.FindUser("28643159042");
                Assert.Equal("abc123", user.Password);
                // The new user is created with exactly one group, whose PersonGroupId is 3; Single
                // fails on zero or several.
                Assert.Equal(3L, user.Groups.Single().PersonGroupId);

                app.Type("txtLogin", "28643159042");
                app.Type("txtPwd", "abc123");
                app.Tap("btnLogin");
                // The first login tap raises an alert that must be answered before the second tap
                // reaches Index.
                app.Answer("OK");
                app.Tap("btnLogin");
                Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);
                Assert.Contains("Rafael Mendes Costa", app.Render());
            }
        }

        [Fact]
        public void UnnamedCardIsBoundToItsHolderActivatedAndGetsAPin()
        {
            using (var app = CardList())
            {
                app.Tap("btnCardReceived");
                VerifyCard(app, "500200201");
                // An unnamed card leads from verification to the holder form instead of straight
                // to token validation.
                Assert.IsType<CardForm>(app.CurrentPage);
                app.Type("txtFullName", "Maria Silva Souza");
                app.Type("txtMotherName", "Ana Paula Silva");
                app.Type("txtIdentityDocument", "254789631");
                app.Type("txtNationality", "Brasileira");
                app.Type("txtMail", "maria.souza@example.com");
                app.Pick("pickerGender", "Feminino");
                app.Pick("pickerMaritalStatus", "Casado(a)");
                // The birth date is picked as dd/MM/yyyy text and must come back as the matching
                // DateTime in the stored holder.
                app.Pick("dtBirthDate", "14/03/1985");
                app.Tap("btnBindUnnamedCard");

                Assert.IsType<ConfirmCardForm>(app.CurrentPage);
                Assert.Contains("Feminino", app.Render());
                // Confirming the summary sends the SMS code that is typed on the next line.
                app.Tap("btnConfirmRequestForm");
                app.Type("txtToken", LastCode);
                app.Tap("btnValidateToken");
                CreateCardPin(app, "8642");

                var card = StoredCard("500200201");
                // The holder CPF field is never typed here, yet the stored holder gets the
                // signed-in user's CPF.
                Assert.Equal("52998224725", card.Holder.TaxNumber);
                Assert.Equal(new DateTime(1985, 3, 14), card.Holder.BirthDate);
                Assert.Equal(1L, card.PersonGroupId);
                Assert.Equal(1, card.Status);
                Assert.Equal("8642", card.Pin);
            }
        }

        [Fact]
        public void OfflinePinOfFourDigitsIsStoredOnTheDevice()
        {
            using (var app = TestSession.SignedIn())
            {
                app.OpenMenu();
                app.Tap("PIN offline");
                Assert.IsType<CreatePinMain>(app.CurrentPage);
                // Three digits are refused with an alert, and the same page stays open for a
                // second try.
                app.Type("PINEntry", "123");
                app.Tap("btnPrimary");
                Assert.Contains("O Campo precisa conter 4 dígitos", app.Alert);
                app.Answer("OK");

                app.Type("PINEntry", "1234");
                app.Tap("btnPrimary");
                Assert.Contains("Token gerado com sucesso!", app.Render());
                app.Tap("Ok");
                Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);

                app.OpenMenu();
                app.Tap("PIN offline");
                // Running the flow again with another PIN must replace the stored value rather
                // than add a row.
                app.Type("PINEntry", "5678");
                app.Tap("btnPrimary");
                app.Tap("Ok");
                Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);

                // GetEnvironmentVariable returns null when PRIBETRO_DATA is unset, and
                // Path.Combine then throws.
                var file = Path.Combine(Environment.GetEnvironmentVariable("PRIBETRO_DATA"), "FB_Database.db3");
                using (var db = new SQLite.SQLiteConnection(file))
                {
                    // Single asserts there is exactly one DeviceInfo row after two saves, and that
                    // row holds the later PIN.
                    var row = db.Table<Tables.DeviceInfo>().Single();
                    Assert.Equal("5678", row.Pin);
                    Assert.False(string.IsNullOrEmpty(row.VendorIdentifier));
                }
            }
        }

        [Theory]
        [InlineData("52998224725", "400100103", "11987654321", true)]
        [InlineData("52998224726", "400100103", "11987654321", false)]
        [InlineData("52998224725", "40010010", "11987654321", false)]
        [InlineData("52998224725", "400100103", "1198765432", false)]
        public void VerifyNeedsAValidCpfANineDigitCardCodeAndAFullPhone(string cpf, string card, string phone, bool enabled)
        {
            // Each row breaks at most one input. The second row changes the CPF's last digit, the
            // third gives an eight-digit card code and the fourth a ten-digit phone. btnCheck is
            // enabled only for the row with all three valid.
            using (var app = TestSession.Start())
            {
                app.Tap("btnNewUser");
                app.Tap("btnReceivedCard");
                app.Tap("btnDidntReceiveToken");
                app.Type("txtCPF", cpf);
                app.Type("txtBarcode", card);
                app.Type("txtCellphone", phone);
                Assert.Equal(enabled, app.Find<Button>("btnCheck").IsEnabled);
            }
        }

        [Theory]
        [InlineData("52998224726", "254789631", "14/03/1985", "Informe um CPF/CNPJ válido.")]
        [InlineData("52998224725", "", "14/03/1985", "Informe o documento de identidade.")]
        [InlineData("52998224725", "254789631", "TODAY", "Data de nascimento inválida.")]
        public void CardFormChecksTheHolderData(string cpf, string document, string birth, string message)
        {
            // Each row breaks one holder field: a CPF with its last digit changed, an empty
            // identity document, or a birth date of today. The page must answer with an "Erro"
            // alert and stay on CardForm.
            using (var app = CardList())
            {
                app.Tap("btnCardReceived");
                VerifyCard(app, "500200201");
                app.Type("txtHolderTaxNumber", cpf);
                app.Type("txtFullName", "Maria Silva Souza");
                app.Type("txtMotherName", "Ana Paula Silva");
                app.Type("txtIdentityDocument", document);
                app.Type("txtNationality", "Brasileira");
                app.Type("txtMail", "maria.souza@example.com");
                app.Pick("pickerGender", "Feminino");
                app.Pick("pickerMaritalStatus", "Solteiro(a)");
                // InlineData needs constants, so the TODAY marker is replaced at run time with
                // today's date in the picker's dd/MM/yyyy format.
                app.Pick("dtBirthDate", birth == "TODAY" ? DateTime.Today.ToString("dd/MM/yyyy") : birth);
                app.Tap("btnBindUnnamedCard");
                Assert.Equal("Erro" + Environment.NewLine + message, app.Alert);
                app.Answer("OK");
                Assert.IsType<CardForm>(app.CurrentPage);
            }
        }
    }
}
