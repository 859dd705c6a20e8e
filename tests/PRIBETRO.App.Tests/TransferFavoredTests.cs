/*
 * Drives the signed-in app through AppSession to cover favoreds, transfers, QR send and receive,
 * SMS invites and coupons, checking both the screen and the Store that ApiServer exposes. Every
 * test except the masking theory starts with OpenTransfers, which writes the address book, signs
 * in as Maria and opens Transferência. Assertions read rendered rows, alerts and toasts, then
 * confirm the effect in Store collections such as Favoreds, Accounts, ItemsToPay, HashTransactions
 * and PendingTransfers. ContactServiceSettings, ScannerSettings and the Store are static, so each
 * test sets what it needs before acting, and the assembly runs tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.QrCode;
using PRIBETRO.App.Views.Favored;
using PRIBETRO.App.Views.Index;
using PRIBETRO.App.Views.Transfer;
using PRIBETRO.Stubs.Api;
using PRIBETRO.Stubs.Host;
using Plugin.ContactService;
using Xamarin.Forms;
using Xunit;
using Entry = Xamarin.Forms.Entry;
using Index = PRIBETRO.App.Views.Index.Index;
using ZXing.Net.Mobile.Forms;

namespace PRIBETRO.App.Tests
{
    /// <summary>
    /// Transfers and favoreds: the favored lists, creating, editing and deleting a favored, a transfer to a
    /// favored, money sent and received by QR code, money sent by SMS to a contact and the coupon.
    /// </summary>
    public class TransferFavoredTests
    {
        /// <summary>
        /// Signs in as Maria (group 1, account 999/0001/123456-7) with the phone's address book holding
        /// these contacts ("Name;Number" a line), and opens Transferência from the menu.
        /// </summary>
        static AppSession OpenTransfers(params string[] contacts)
        {
            // A unique file per call keeps one test from reading another's contacts; with no
            // arguments the file is empty and the address book has no entries.
            var file = Path.Combine(Path.GetTempPath(), "pribetro-contacts-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, contacts);
            // The setting is static, so it must be replaced before the session starts or the
            // previous test's file would still be read.
            ContactServiceSettings.ContactsFile = file;

            // The defaults sign in with CPF 52998224725 and pick the group "Maria Silva Souza",
            // answering the first-device alert if it appears.
            var app = TestSession.SignedIn();
            app.OpenMenu();
            app.Tap("Transferência");
            Assert.IsType<TransferMain>(app.CurrentPage);
            return app;
        }

        /// <summary>
        /// The Store is read on each access, so assertions see whatever the app wrote through the
        /// Api during the test.
        /// </summary>
        static Store Api => ApiServer.Store;

        /// <summary>
        /// First throws when the group has no account; otherwise it returns the balance of the
        /// first matching account.
        /// </summary>
        static decimal Balance(long personGroupId) => Api.Accounts.First(a => a.PersonGroupId == personGroupId).Balance;

        /// <summary>Receives the SMS token the app asked for and authorizes with it.</summary>
        static void Authorize(AppSession app)
        {
            app.Tap("btnReceiveToken");
            // The token must be requested first so that SentMessages.Last is the message just
            // sent; any later message would break this lookup.
            app.Type("txtToken", Api.SentMessages.Last().Code);
            app.Tap("btnAuthorize");
        }

        [Fact]
        public void FavoredsShowAccountHoldersWithContactsAndBankFavoreds()
        {
            // The two numbers use different formats, yet both contacts are listed; Paulo's number
            // belongs to an account holder, so he merges into a single row of type
            // HaveAccountAndIsFavored, giving 3 rows with the company favored and Ana.
            using (var app = OpenTransfers("Paulo Mendes;(11) 97654-3210", "Ana Costa;11 95555-4444"))
            {
                app.Tap("Ver favorecidos");
                Assert.IsType<FavoredMain>(app.CurrentPage);
                var rows = app.Render();
                Assert.Contains("Souza Comércio de Alimentos Ltda | 11.222.333/0001-81", rows);
                Assert.Contains("Paulo Mendes", rows);
                Assert.Contains("Ana Costa | Contato telefônico", rows);
                var merged = app.OnMain(() => app.Find<ListView>("listViewFavored").ItemsSource.Cast<FavoredMerged>().ToList());
                Assert.Equal(Code.ContactType.HaveAccountAndIsFavored, merged.Single(m => m.Name == "Paulo Mendes").Type);
                Assert.Equal(3, merged.Count);

                // The search ignores case: "ana" leaves only Ana Costa in the list.
                app.Type("txtSearchName", "ana");
                Assert.Equal("Ana Costa", app.OnMain(() => app.Find<ListView>("listViewFavored").ItemsSource.Cast<FavoredMerged>().Single().Name));

                app.Tap("Transferência bancária");
                rows = app.Render();
                Assert.Contains("Carlos Andrade | OUTRA TITULARIDADE | 123.456.789-09 | Banco do Brasil S.A.", rows);
                Assert.Contains("Maria Silva Souza | MESMA TITULARIDADE | 529.982.247-25 | Itaú Unibanco S.A.", rows);

                // Back from the favored list lands on Index, not on TransferMain.
                app.Back();
                Assert.IsType<Index>(app.CurrentPage);
            }
        }

        [Fact]
        public void TaxNumberWithoutAccountCreatesABankFavored()
        {
            using (var app = OpenTransfers())
            {
                app.Tap("Ver favorecidos");
                app.Tap("newFavored.png");
                // A three-digit tax number and then a short phone must not leave the page in its
                // loading state; only the valid CPF that follows finds an account and creates a
                // favored named from that account.
                app.Type("txtSearchTaxNumber", "123");
                app.Tap("btnCreate");
                Assert.DoesNotContain("(carregando…)", app.Render());
                app.Tap("phoneSearch");
                app.Type("txtPhoneNumberX", "2199");
                app.Tap("btnCreate");
                Assert.DoesNotContain("(carregando…)", app.Render());
                app.Tap("cpfSearch");
                app.Type("txtSearchTaxNumber", "28643159042");
                app.Tap("btnCreate");
                Assert.Contains("Favorecido cadastrado com sucesso", app.Alert);
                app.Answer("Não");
                Assert.Equal("Rafael Mendes Costa", Api.Favoreds.Single(f => f.TaxNumber == "28643159042").Name);

                app.Tap("newFavored.png");
                app.Type("txtSearchTaxNumber", "39053344705");
                // The CPF mask is applied while typing, so 11 digits appear as 390.533.447-05.
                Assert.Equal("390.533.447-05", app.Find<Entry>("txtSearchTaxNumber").Text);
                app.Tap("btnCreate");
                Assert.Contains("Conta não encontrada", app.Alert);
                // Answering "Sim" opens the manual bank form with the tax number already filled
                // in.
                app.Answer("Sim");

                Assert.Equal("390.533.447-05", app.Find<Entry>("txtTaxNumber").Text);
                app.Type("txtName", "Ana Costa");
                app.Tap("btnBankCode");
                app.Tap("104 - Caixa Econômica Federal");
                app.Type("txtBankBranch", "1234");
                app.Type("txtBankAccount", "0013000123456");
                app.Type("txtBankAccountDigit", "7");
                app.Pick("pickerAccountType", "Conta poupança");
                app.Tap("btnCreate");
                Assert.Contains("Favorecido cadastrado com sucesso", app.Alert);
                app.Answer("Não");

                Assert.IsType<FavoredMain>(app.CurrentPage);
                app.Tap("Transferência bancária");
                Assert.Contains("Ana Costa | OUTRA TITULARIDADE | 390.533.447-05 | Caixa Econômica Federal", app.Render());
                var saved = Api.Favoreds.Single(f => f.Name == "Ana Costa");
                // The saved favored keeps the unmasked digits, and "Conta poupança" is stored as
                // AccountType 1.
                Assert.Equal(("39053344705", "104", "1234", "0013000123456", "7", 1), (saved.TaxNumber, saved.BankCode, saved.BankBranch, saved.BankAccount, saved.BankAccountDigit, saved.AccountType));
            }
        }

        [Fact]
        public void BankFavoredIsEditedThenDeleted()
        {
            using (var app = OpenTransfers())
            {
                app.Tap("Ver favorecidos");
                app.Tap("Transferência bancária");
                app.Tap("Carlos Andrade");
                Assert.IsType<FavoredDetails>(app.CurrentPage);
                app.Tap("editIcon.png");
                // Tapping the edit icon enables the save button at once; favored 903 is Carlos
                // Andrade.
                Assert.True(app.OnMain(() => app.Find<Button>("btnEdit").IsEnabled));
                app.Type("txtBankBranch", "4321");
                app.Tap("btnEdit");
                Assert.Contains("Favorecido alterado com sucesso.", app.Toasts);
                Assert.Equal("4321", Api.Favoreds.Single(f => f.FavoredId == 903).BankBranch);

                app.Tap("Transferência bancária");
                app.Tap("Carlos Andrade");
                // Deleting asks for confirmation, and answering "Sim" returns to the favored list.
                app.Tap("removeFavored.png");
                app.Answer("Sim");
                Assert.IsType<FavoredMain>(app.CurrentPage);
                app.Tap("Transferência bancária");
                Assert.DoesNotContain("Carlos Andrade", app.Render());
                Assert.DoesNotContain(Api.Favoreds, f => f.FavoredId == 903);
            }
        }

        [Fact]
        public void TransferToAccountHolderOfTheBankWithToken()
        {
            using (var app = OpenTransfers())
            {
                app.Tap("Ver favorecidos");
                app.Tap("Souza Comércio de Alimentos Ltda");
                app.Tap("btnTransfer");
                Assert.IsType<Transfer>(app.CurrentPage);
                // Typed digits are read as cents, so "5000" shows as R$50,00; a transfer to an
                // account holder of the same bank carries no rate.
                app.Type("txtValue", "5000");
                app.Type("txtDescription", "Aluguel");
                Assert.Equal("R$50,00", app.Find<Entry>("txtValue").Text);
                Assert.Equal("R$0,00", app.Find<Entry>("txtRateValue").Text);
                app.Tap("btnTransfer");
                Authorize(app);

                Assert.IsType<Index>(app.CurrentPage);
                Assert.Contains("Transação realizada com sucesso.", app.Toasts);
                // The Entry lines after this one are the same for both tests: 12430.35 after
                // sending 50 here and 12555.35 after receiving 75 in ReceiveMoneyByQrCode is a gap
                // of 125, matching 50 out plus 75 in.
                Assert.Contains("R$ 12.430,35", app.Render());
                Assert.Equal(18800.40m, Balance(2));
                // The transfer is recorded as the last item to pay, carrying the value 50 and the
                // typed description.
                var bill = Api.ItemsToPay.Last();
                Assert.Equal((3, 50m, 5, "Aluguel"), (bill.Type, bill.Value, bill.Status, bill.Description));
            }
        }

        [Fact]
        public void TransferToAFavoredFoundByPhoneNeedsAnAccountHolderWithThatPhone()
        {
            using (var app = OpenTransfers("Paulo Mendes;(11) 97654-3210"))
            {
                // An account holder saved without a phone is listed before Paulo.
                Api.Favoreds.Add(new Favored { FavoredId = 905, PersonGroupId = 1, Name = "Ana Lima", TaxNumber = "39053344705" });
                app.Tap("Ver favorecidos");
                app.Tap("Paulo Mendes");
                app.Tap("btnTransfer");
                app.Type("txtValue", "5000");
                app.Tap("btnTransfer");
                // After the day's cut-off the app asks whether to go on.
                if (app.Alert != null)
                    app.Answer("OK");
                Authorize(app);
                // Authorizing fails because the favored was matched by phone and no account holder
                // yet has Paulo's number.
                Assert.Contains("Não encontramos uma conta no banco para este favorecido.", app.Alert);
                app.Answer("OK");

                // The stored phone is the country code 55 followed by the contact's digits; after
                // this, tapping Authorize again reuses the token already typed, and the 50 reaches
                // group 2.
                Api.Users.Single(u => u.UserId == 2).PhoneNumber = "5511976543210";
                app.Tap("btnAuthorize");
                Assert.IsType<Index>(app.CurrentPage);
                Assert.Equal(18800.40m, Balance(2));
            }
        }

        [Fact]
        public void SendMoneyByQrCode()
        {
            using (var app = OpenTransfers())
            {
                app.Tap("Enviar");
                // The quick-value buttons add up: 10 + 10 + 5 gives 25,00, shown without a
                // currency prefix.
                app.Tap("+10");
                app.Tap("+10");
                app.Tap("+5");
                Assert.Equal("25,00", app.Find<Entry>("entrySendMoneyValue").Text);
                app.Tap("btnGenerate");

                Assert.IsType<SendMoneyResume>(app.CurrentPage);
                var hash = Api.HashTransactions.Last();
                Assert.Equal((1L, 25m), (hash.PersonGroupId, hash.Value));
                // The QR image encodes exactly the hash the Api issued for group 1 and this value.
                Assert.Equal(hash.HashCode, app.OnMain(() => app.CurrentPage.FindByName<StackLayout>("qrCodeStack").Children.OfType<ZXingBarcodeImageView>().Single().BarcodeValue));
                Assert.Contains("25,00", app.Render());
                app.Tap("btnPrimary");
                Assert.IsType<Index>(app.CurrentPage);
            }
        }

        [Fact]
        public void ReceiveMoneyByQrCode()
        {
            using (var app = OpenTransfers())
            {
                // The scanner returns this code on its next scan; the resume page appears
                // asynchronously, so the test waits for it rather than asserting at once.
                ScannerSettings.NextResult = "7F3A9C21B4E8D6501C2E";
                app.Tap("Receber");
                Assert.True(app.WaitUntil(() => app.CurrentPage is ReceiveMoneyResume));
                var screen = app.Render();
                Assert.Contains("Souza Comércio de Alimentos Ltda", screen);
                Assert.Contains("11.222.333/0001-81", screen);
                Assert.Contains("75,00", screen);
                app.Tap("btnPrimary");

                Assert.IsType<TransferMain>(app.CurrentPage);
                Assert.Contains("Você recebeu R$ 75,00 de Souza Comércio de Alimentos Ltda.", app.Toasts);
                // Confirming moves the 75 from group 2 to group 1.
                Assert.Equal((12555.35m, 18675.40m), (Balance(1), Balance(2)));
            }
        }

        [Fact]
        public void InviteContactSendsMoneyBySms()
        {
            using (var app = OpenTransfers("Ana Costa;(11) 95555-4444"))
            {
                app.Tap("Ver favorecidos");
                app.Tap("Ana Costa");
                Assert.IsType<InviteContact>(app.CurrentPage);
                app.Tap("btnPrimary");
                Assert.IsType<SendMoneyMain>(app.CurrentPage);
                app.Tap("+10");
                // Clearing the entry resets its value to 0, so the following +50 gives 50 rather
                // than 60.
                app.Type("entrySendMoneyValue", "");
                Assert.Equal(0m, app.Find<EmptyMoneyEntry>("entrySendMoneyValue").Value);
                app.Tap("+50");
                app.Tap("btnGenerate");
                Authorize(app);

                Assert.IsType<Index>(app.CurrentPage);
                var pending = Api.PendingTransfers.Last();
                // The contact's number is stored as 55 plus its digits, and the SMS sent to it
                // carries the same code as the pending transfer.
                Assert.Equal(("5511955554444", 50m), (pending.PhoneNumber, pending.Value));
                Assert.Contains(Api.SentMessages, m => m.To == "5511955554444" && m.Code == pending.Code);
                // Group 1 is debited as soon as the SMS transfer is authorized, leaving the same
                // 12430.35 as a 50 transfer.
                Assert.Equal(12430.35m, Balance(1));
            }
        }

        [Fact]
        public void CouponIsGeneratedWithAFourDigitPin()
        {
            using (var app = OpenTransfers())
            {
                app.Tap("Gerar cupom");
                app.Tap("+10");
                app.Tap("Gerar Cupom");
                Assert.IsType<CouponPaymentMain>(app.CurrentPage);
                app.Type("PINEntry", "12");
                app.Tap("Pagar");
                Assert.Contains("4 dígitos", app.Alert);
                app.Answer("OK");
                // "12" is rejected as shorter than four digits, and the entry keeps only the first
                // four of "12345".
                app.Type("PINEntry", "12345");
                Assert.Equal("1234", app.Find<Entry>("PINEntry").Text);
                app.Tap("Pagar");
                app.Answer("OK");
                Assert.Contains("Cupom gerado!", app.Render());
                app.Tap("Ok");
                Assert.IsType<TransferMain>(app.CurrentPage);
            }
        }

        [Theory]
        [InlineData("11955554444", "(11) 9 5555-4444", true)]
        [InlineData("1155554444", "(11) 5 5554-444", false)]
        [InlineData("11855554444", "(11) 8 5555-4444", false)]
        [InlineData("", "", false)]
        public void InviteNeedsAMobileNumber(string typed, string shown, bool proceeds)
        {
            using (var app = OpenTransfers())
            {
                // The page is pushed directly with a placeholder number so the phone entry is
                // shown; Idle lets the push settle before typing.
                app.OnMain(() => app.CurrentPage.Navigation.PushAsync(
                    new InviteContact(new FavoredMerged { Name = "Ana Costa", Number = "Número não cadastrado" })));
                app.Idle();
                // Only an 11-digit number whose third digit is 9 proceeds; ten digits, a leading 8
                // after the area code, or an empty entry raises the alert.
                app.Type("phoneEntry", typed);
                Assert.Equal(shown, app.Find<Entry>("phoneEntry").Text);
                app.Tap("btnPrimary");
                if (proceeds)
                    Assert.IsType<SendMoneyMain>(app.CurrentPage);
                else
                {
                    Assert.Contains("Informe o telefone do contato.", app.Alert);
                    app.Answer("OK");
                }
            }
        }

        [Theory]
        [InlineData("52998224725", "529.982.247-25")]
        [InlineData("11222333000181", "11.222.333/0001-81")]
        [InlineData("112223330001819", "11.222.333/0001-81")]
        [InlineData("5299822", "529.982.2")]
        public void QrCodeOwnerTaxNumberIsMasked(string taxNumber, string shown)
        {
            using (var app = TestSession.Start())
            {
                // The page is built on the main thread only to reach the masking method: 11 digits
                // mask as a CPF, 14 as a CNPJ, 15 are cut to 14, and 7 are masked partially.
                Assert.Equal(shown, app.OnMain(() => new ReceiveMoneyResume(new QrCodeReaded { OwnerTaxNumber = "1", OwnerName = "x" }, "h")
                    .TaxNumberAndSocialSecurityMaskedString(taxNumber)));
            }
        }
    }
}
