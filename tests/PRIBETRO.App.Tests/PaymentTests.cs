/*
 * Exercises the payments area: the hub, slips that are typed or scanned, and the DARF, GPS, FGTS
 * and GARE forms. It also covers the queue of pending payments and how it is settled. Direct
 * checks cover barcode and line conversion, check digits and document numbers. UI tests start from
 * OpenPayments, fill named controls, and read queued items from the static
 * Finalization.PaymentItems lists and balances or statuses from ApiServer.Store. The scanner is
 * steered by setting ScannerSettings.NextResult before tapping. Alerts are answered with
 * AppMsg.APP_AlertActionTextOkay, so the answer follows the app's resource text.
 */
using System;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Payment;
using PRIBETRO.App.Views.Payment.Boleto;
using PRIBETRO.App.Views.Payment.DARF;
using PRIBETRO.App.Views.Payment.FGTS;
using PRIBETRO.App.Views.Payment.GARE;
using PRIBETRO.App.Views.Payment.GPS;
using PRIBETRO.Stubs.Api;
using PRIBETRO.Stubs.Host;
using Xunit;
using ZXing.Net.Mobile.Forms;
using PaymentPage = PRIBETRO.App.Views.Payment.Payment;

namespace PRIBETRO.App.Tests
{
    public class PaymentTests
    {
        // The seeded slips: the condominium boleto (bill 102, R$ 850,00, due today), the energy bill (101,
        // collection slip of module 10) and the FGTS slip (109, module 11); a bank slip of R$ 123,45 that the
        // registry lacks, due 2026-10-15 (factor 1600).
        const string CondoBarcode = "34198166000000850001090038813292938333347000";
        /// <summary>
        /// Each Line constant is the digitable line of the Barcode constant before it.
        /// BarcodeAndDigitableLineCarryTheirCheckDigits converts each pair both ways, so changing
        /// one member of a pair means changing the other.
        /// </summary>
        const string CondoLine = "34191090083881329293583333470009816600000085000";
        const string OtherBarcode = "34191160000000123451090038813292938333347000";
        const string OtherLine = "34191090083881329293583333470009116000000012345";
        const string EnergyBarcode = "83690000001874500481003040250601202411000100";
        const string EnergyLine = "836900000016874500481005304025060126024110001005";
        const string FgtsBarcode = "85890000001764001791234567890123456100000001";
        const string FgtsLine = "858900000018764001791231456789012341561000000012";

        static AppSession OpenPayments()
        {
            // The caller owns and disposes the returned session.
            var app = TestSession.SignedIn();
            app.OpenMenu();
            app.Tap("Pagamentos");
            Assert.IsType<PaymentPage>(app.CurrentPage);
            return app;
        }

        static void TypeSlip(AppSession app, string line)
        {
            app.Tap("Digitar código de barras");
            // The typed text is one character longer than the line. The tests that follow still
            // get the barcode matching the line alone, so the extra character does not change the
            // result.
            app.Type("txtLinhaDigitavel1", line + "9");
            app.Tap("btnContinuar");
        }

        // After the cut-off the app asks whether to pay on the next business day.
        static void ConfirmSlip(AppSession app)
        {
            app.Tap("btnConfirmPayment");
            // Alert is null when nothing is shown, so this helper works whether or not the
            // confirmation question appears.
            if (app.Alert != null)
                app.Answer(AppMsg.APP_AlertActionTextOkay);
        }

        static void AssertAlert(AppSession app, string message)
        {
            // Contains rather than Equal lets the alert carry a title or other text around the
            // message. Answering it clears the alert for the next step.
            Assert.Contains(message, app.Alert);
            app.Answer(AppMsg.APP_AlertActionTextOkay);
        }

        [Fact]
        public void HubOpensEachPaymentKindAndChecksTheSession()
        {
            using (var app = OpenPayments())
            {
                Assert.Contains(AppMsg.APP0288, app.Render());
                // The GARE button is found by its resource text, AppMsg.APP0288, which the
                // assertion above requires the hub to render.
                foreach (var (button, page) in new[] { ("Pagar DARF", typeof(PaymentDarf)), ("Pagar GPS", typeof(PaymentGps)),
                    ("Pagar FGTS", typeof(PaymentFgts)), (AppMsg.APP0288, typeof(PaymentGare)), ("Digitar código de barras", typeof(DigitableLineBoleto)) })
                {
                    app.Tap(button);
                    // After each page opens, Back must return to the hub for the next button to be
                    // found.
                    Assert.IsType(page, app.CurrentPage);
                    app.Back();
                }

                // Clearing the stub's sessions makes the app's session invalid on the server only.
                // The app notices on the next request, here when returning from DARF to the hub,
                // not when DARF opens.
                ApiServer.Store.Sessions.Clear();
                app.Tap("Pagar DARF");
                app.Back();
                AssertAlert(app, "Sessão inválida");
                Assert.IsType<PRIBETRO.App.Views.User.SignIn>(app.CurrentPage);
            }
        }

        [Theory]
        [InlineData(CondoLine, "341 - Itaú Unibanco S.A.", "R$ 850,00", CondoBarcode, null)]
        [InlineData(EnergyLine, "Companhia Paulista de Energia", "R$ 187,45", EnergyBarcode, null)]
        [InlineData(OtherLine, "341 - Itaú Unibanco S.A.", "R$ 123,45", OtherBarcode, "15/10/2026")]
        public void TypedSlipShowsItsRegistryDataAndJoinsTheQueue(string line, string issuer, string total, string barcode, string due)
        {
            using (var app = OpenPayments())
            {
                TypeSlip(app, line);
                Assert.IsType<ResumeBoleto>(app.CurrentPage);
                // Registry data arrives asynchronously, so the test waits for the issuer text
                // before reading the total.
                Assert.True(app.WaitUntil(() => app.Render().Contains(issuer)));
                Assert.Contains(total, app.Render());
                // For rows with no due date, the check becomes Contains(""), which always passes.
                Assert.Contains(due ?? "", app.Render());

                ConfirmSlip(app);
                Assert.IsType<Finalization>(app.CurrentPage);
                // Assert.Single fails unless the static boleto queue holds exactly one item at
                // this point.
                var queued = Assert.Single(Finalization.PaymentItems.Boletos);
                Assert.Equal(barcode, queued.Barcode);
                // The total's first three characters, "R$ ", are dropped and the rest is parsed
                // with pt-BR rules; "850,00" becomes 850.00m.
                Assert.Equal(decimal.Parse(total.Substring(3), new System.Globalization.CultureInfo("pt-BR")), queued.AmountToBePaid);
            }
        }

        [Fact]
        public void TypedSlipWithAWrongCheckDigitShowsTheAlert()
        {
            using (var app = OpenPayments())
            {
                app.Tap("Digitar código de barras");
                // The digit at index 32 of the line is replaced with '7'. Typing alone, with no
                // tap on Continue, must raise APP0130.
                app.Type("txtLinhaDigitavel1", CondoLine.Remove(32, 1).Insert(32, "7"));
                AssertAlert(app, AppMsg.APP0130);
                Assert.Null(app.Alert);
                // Once the alert is answered no other alert follows, and Continue stays disabled
                // for the bad line.
                Assert.False(app.Find<Xamarin.Forms.Button>("btnContinuar").IsEnabled);
            }
        }

        [Fact]
        public void ScannedBarcodeOpensTheSlipAsTheTypedLineDoes()
        {
            using (var app = OpenPayments())
            {
                // With no NextResult set, the scanner page simply opens and Back closes it.
                app.Tap("Escanear código de barras");
                Assert.IsType<ZXingScannerPage>(app.CurrentPage);
                app.Back();

                ScannerSettings.NextResult = CondoBarcode;
                app.Tap("Escanear código de barras");
                Assert.IsType<ResumeBoleto>(app.CurrentPage);
                Assert.True(app.WaitUntil(() => app.Render().Contains("341 - Itaú Unibanco S.A.")));
                // A scanned barcode is shown as its digitable line, in dotted and spaced groups.
                Assert.Contains("34191.09008 38813.292935 83333.470009 8 16600000085000", app.Render());
                app.Back();
                Assert.IsType<PaymentPage>(app.CurrentPage);
                // Back from the slip returns to the hub without closing the app.
                Assert.False(app.Closed);

                // A collection slip naming no check-digit module gets the alert; the camera, still seeing a barcode,
                // reads it only once the alert is answered.
                ScannerSettings.NextResult = "830" + EnergyBarcode.Substring(3);
                app.Tap("Escanear código de barras");
                Assert.Contains(AppMsg.APP0352, app.Alert);
                // NextResult is changed on the main thread while the alert is open. Reading it
                // back unchanged shows the scanner has not taken a result yet.
                app.OnMain(() => ScannerSettings.NextResult = CondoBarcode);
                Assert.Equal(CondoBarcode, ScannerSettings.NextResult);
                app.Answer("OK");
                Assert.True(app.WaitUntil(() => app.CurrentPage is ResumeBoleto));
            }
        }

        [Fact]
        public void DarfIsCheckedConfirmedAndQueued()
        {
            using (var app = OpenPayments())
            {
                app.Tap("Pagar DARF");
                // This CPF's last digit is changed; DocumentNumbersAreChecked lists the same
                // number as invalid. DARF therefore refuses it with APP0195.
                app.Type("txtContributorIdentification", "52998224724");
                app.Type("txtRevenueCode", "0211");
                // Amounts are typed as cents: 31260 is shown as R$312,60 and queued as 312.60m.
                app.Type("txtPrincipalValue", "31260");
                Assert.Contains("R$312,60", app.Render());
                app.Tap("btnToPay");
                AssertAlert(app, AppMsg.APP0195);

                app.Type("txtContributorIdentification", "52998224725");
                app.Tap("btnToPay");
                Assert.IsType<ConfirmPaymentDarf>(app.CurrentPage);
                // The confirm page shows the CPF formatted with dots and a dash.
                Assert.Contains("529.982.247-25", app.Render());
                app.Tap("btnConfirmar");

                Assert.IsType<Finalization>(app.CurrentPage);
                var darf = Assert.Single(Finalization.PaymentItems.Darfs);
                Assert.Equal(312.60m, darf.PrincipalValue);
                Assert.Equal("0211", darf.RevenueCode);
            }
        }

        [Fact]
        public void GpsRejectsMonth13ThenIsConfirmedAndQueued()
        {
            using (var app = OpenPayments())
            {
                app.Tap("Pagar GPS");
                app.Type("txtContributorTaxNumber", "52998224725");
                app.Type("txtPaymentCode", "1007");
                // The jurisdiction field takes month then year as six digits; month 13 is refused
                // with APP0038.
                app.Type("txtJurisdictionDate", "132026");
                app.Type("txtPrincipalValue", "24200");
                app.Tap("btnToPay");
                AssertAlert(app, AppMsg.APP0038);

                app.Type("txtJurisdictionDate", "112026");
                app.Tap("btnToPay");
                Assert.IsType<ConfirmPaymentGps>(app.CurrentPage);
                // The confirm page shows the same value as MM/yyyy.
                Assert.Contains("11/2026", app.Render());
                app.Tap("btnConfirmar");

                Assert.IsType<Finalization>(app.CurrentPage);
                var gps = Assert.Single(Finalization.PaymentItems.Gps);
                // 24200 typed as cents gives 242m.
                Assert.Equal(242m, gps.PrincipalValue);
                Assert.Equal("1007", gps.PaymentCode);
            }
        }

        [Fact]
        public void FgtsAsksForTheLineThenIsConfirmedAndQueued()
        {
            using (var app = OpenPayments())
            {
                app.Tap("Pagar FGTS");
                app.Type("txtFgtsIdentifier", "1234567890123456");
                app.Type("txtContributorTaxNumber", "11222333000181");
                app.Type("txtCodeRevenue", "0181");
                app.Tap("btnToPay");
                // Paying without the line and the value fields gets APP0033.
                AssertAlert(app, AppMsg.APP0033);

                app.Type("txtLinhaDigitavel1", FgtsLine + "9");
                app.Type("txtSocialConnectivityDigit", "3");
                app.Type("txtPrincipalValue", "17640");
                // A 20-digit social connectivity code is refused with APP0320; the 9-digit code
                // below is accepted.
                app.Type("txtSocialConnectivityCode", "12345678901234567890");
                app.Tap("btnToPay");
                AssertAlert(app, AppMsg.APP0320);
                app.Type("txtSocialConnectivityCode", "123456789");
                app.Tap("btnToPay");
                Assert.IsType<ConfirmPaymentFgts>(app.CurrentPage);
                Assert.Contains("1234567890123456", app.Render());
                app.Tap("btnConfirmar");

                Assert.IsType<Finalization>(app.CurrentPage);
                var fgts = Assert.Single(Finalization.PaymentItems.Fgts);
                // Only the digitable line was typed, so the queued barcode comes from converting
                // it back.
                Assert.Equal(FgtsBarcode, fgts.Barcode);
                Assert.Equal(176.40m, fgts.PrincipalValue);
            }
        }

        [Fact]
        public void GareIsConfirmedAndQueued()
        {
            using (var app = OpenPayments())
            {
                app.Tap(AppMsg.APP0288);
                app.Type("txtContributorTaxNumber", "52998224725");
                app.Type("txtCodeRevenue", "0462");
                app.Type("txtStateRegistration", "110042490114");
                app.Type("txtActiveDebit", "0");
                app.Type("txtReferenceNumber", "112026");
                app.Type("txtQuoteNumberNotification", "1");
                // 9530 typed as cents gives 95.30m.
                app.Type("txtPrincipalValue", "9530");
                app.Tap("btnToPay");
                Assert.IsType<ConfirmPaymentGare>(app.CurrentPage);
                Assert.Contains("11/2026", app.Render());
                app.Tap("btnConfirmar");

                Assert.IsType<Finalization>(app.CurrentPage);
                var gare = Assert.Single(Finalization.PaymentItems.Gares);
                Assert.Equal(95.30m, gare.PrincipalValue);
                Assert.Equal("110042490114", gare.StateRegistration);
            }
        }

        [Fact]
        public void QueueIsPaidWithTheSmsTokenAndConcluded()
        {
            using (var app = OpenPayments())
            {
                TypeSlip(app, CondoLine);
                ConfirmSlip(app);
                // Including another payment returns to the hub with the boleto still queued, so
                // the DARF joins the same queue.
                app.Tap("btnIncludePayment");
                app.Tap("Pagar DARF");
                app.Type("txtContributorIdentification", "52998224725");
                app.Type("txtRevenueCode", "0211");
                app.Type("txtPrincipalValue", "31260");
                app.Tap("btnToPay");
                app.Tap("btnConfirmar");

                app.Tap("btnFinish");
                Assert.IsType<ResumePayments>(app.CurrentPage);
                // The summary total is the boleto plus the DARF: 850 + 312,60 = 1.162,60.
                Assert.Contains("R$ 1.162,60", app.Render());
                app.Tap("btnConfirm");
                app.Tap("btnReceiveToken");
                app.Type("txtToken", ApiServer.Store.SentMessages.Last().Code);
                app.Tap("btnAuthorize");

                Assert.True(app.WaitUntil(() => app.CurrentPage is PaymentResultList));
                // Splitting on APP0741 gives one more piece than there are occurrences, so 2 means
                // two results carry that text.
                Assert.Equal(2, app.Render().Split(AppMsg.APP0741).Length - 1);
                app.Tap("btnConclude");

                Assert.IsType<PRIBETRO.App.Views.Index.Index>(app.CurrentPage);
                // Concluding empties the static queue, and the account is charged for both
                // payments.
                Assert.Empty(Finalization.PaymentItems.Boletos);
                Assert.Equal(12480.35m - 850m - 312.60m, ApiServer.Store.Accounts.First(a => a.Id == 1).Balance);
                Assert.Equal(5, ApiServer.Store.ItemsToPay.First(b => b.Id == 102).Status);
            }
        }

        [Fact]
        public void QueueOfAKindWithoutTokenIsPaidAtOnce()
        {
            using (var app = TestSession.SignedIn())
            {
                // This adds BoletoOut to group 1's list of payment types that need no token. The
                // boleto then needs no token step.
                ApiServer.Store.PersonGroups.First(g => g.Id == 1).PaymentTypesWithoutToken.Add((int)PaymentType.BoletoOut);
                app.OpenMenu();
                app.Tap("Pagamentos");
                TypeSlip(app, CondoLine);
                ConfirmSlip(app);
                // btnAuthorizePayment is shown for this queue. Confirming it goes straight to the
                // results, with no token request.
                Assert.True(app.Find<Xamarin.Forms.Button>("btnAuthorizePayment").IsVisible);

                app.Tap("btnFinish");
                app.Tap("btnConfirm");
                Assert.IsType<PaymentResultList>(app.CurrentPage);
                Assert.Contains(AppMsg.APP0741, app.Render());
                Assert.Equal(12480.35m - 850m, ApiServer.Store.Accounts.First(a => a.Id == 1).Balance);
            }
        }

        [Theory]
        [InlineData(CondoBarcode, CondoLine)]
        [InlineData(EnergyBarcode, EnergyLine)]
        [InlineData(FgtsBarcode, FgtsLine)]
        public void BarcodeAndDigitableLineCarryTheirCheckDigits(string barcode, string line)
        {
            var builder = new BarcodeBuilder();
            // The calculation module is chosen from the barcode itself, and the same module is
            // used in both directions.
            var module = ModuleBarcodeHelper.GetCalcModuleFromBarcode(barcode);
            Assert.Equal(line, builder.ConvertBarcodeInDigitableLine(barcode, module).DigitableLine);
            Assert.Equal(barcode, builder.ConvertDigitableLineInBarcode(line, module).Barcode);
        }

        [Theory]
        [InlineData(CondoBarcode, true)]
        [InlineData(EnergyBarcode, true)]
        [InlineData(FgtsBarcode, true)]
        [InlineData("34197166000000850001090038813292938333347000", false)]
        [InlineData("83680000001874500481003040250601202411000100", false)]
        [InlineData("85870000001764001791234567890123456100000001", false)]
        [InlineData("82290000001764001791234567890123456100000001", null)]
        public void GeneralCheckDigitFollowsTheSlipsModule(string barcode, bool? valid)
        {
            var module = ModuleBarcodeHelper.GetCalcModuleFromBarcode(barcode);
            if (valid == null)
            {
                Assert.Equal(ModuleCalculatorType.None, module);
                return;
            }

            // A barcode starting with '8' carries the general check digit at index 3; any other
            // carries it at index 4. In each invalid row only that digit differs from a valid
            // barcode.
            int index = barcode[0] == '8' ? 3 : 4;
            var rest = barcode.Remove(index, 1);
            // The digit is computed over the 43 remaining digits. Mod11Bank is used unless the
            // barcode starts with '8'. Barcodes starting with '8' use Mod10 for the ModuleTen
            // module and Mod11Concessionaire otherwise.
            int digit = barcode[0] != '8' ? ModuleCalcProvider.Mod11Bank(rest)
                : module == ModuleCalculatorType.ModuleTen ? ModuleCalcProvider.Mod10(rest) : ModuleCalcProvider.Mod11Concessionaire(rest);
            // Subtracting '0' turns the digit character into its int value.
            Assert.Equal(valid, digit == barcode[index] - '0');
        }

        [Theory]
        [InlineData("cpf", "52998224725", true)]
        [InlineData("cpf", "52998224724", false)]
        [InlineData("cnpj", "11222333000181", true)]
        [InlineData("cnpj", "11222333000182", false)]
        [InlineData("cnpj", "00000000000000", false)]
        [InlineData("cei", "111222333443", true)]
        [InlineData("cei", "111222333442", false)]
        public void DocumentNumbersAreChecked(string kind, string number, bool valid)
        {
            // A method group has no type of its own, so the cast gives the conditional expression
            // the type Func<string, bool>.
            Func<string, bool> check = kind == "cpf" ? Validation.IsCpf : kind == "cnpj" ? (Func<string, bool>)Validation.IsCnpj : Validation.IsCei;
            Assert.Equal(valid, check(number));
        }
    }
}
