/*
 * Xamarin.Forms page that checks a card against a CPF, a 9-digit card barcode and a cell phone
 * number before binding or activating it. Each entry's TextChanged handler reformats the input,
 * records default entry colors once, updates its fill flag, moves focus onward and re-evaluates
 * the check button. The three flags must all be true before the button is enabled. On click, the
 * page dims itself, fetches the card by barcode and stores it in the Card field. It then either
 * shows a warning or navigates to the login, card form or token validation page, depending on card
 * status, account existence, login state and card subtype.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Money.Card;
using PRIBETRO.App.Views.User;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardVerification : ContentPage
    {
        /// <summary>
        /// Set by the TextChanged handlers; EnableOrDisableCheckButton requires all three to be
        /// true.
        /// </summary>
        bool CpfFieldFilled;
        bool BarcodeFieldFilled;
        bool CellphoneFieldFilled;
        /// <summary>
        /// Null until the first TextChanged event; the colors of whichever entry raises it first
        /// are kept and reused for all three entries.
        /// </summary>
        Color? DefaultEntryColor;
        Color? DefaultEntryBackgroundColor;
        /// <summary>
        /// Assigned only after a successful barcode lookup; IsHolderHasAccount and
        /// MapJsonGetUserGeneric read it, so they must run after that assignment.
        /// </summary>
        CardModel Card;
        public CardVerification()
        {
            InitializeComponent();
            Initialize();
        }

        public CardVerification(string cpf)
        {
            InitializeComponent();
            Initialize();
            // Assigning the masked text raises TxtCpf_TextChanged, which validates the CPF and may
            // move focus to the barcode field.
            ApplyValueTxtCpfWithMask(cpf);
        }

        private void Initialize()
        {
            Title = AppMsg.CardVerificationTitle;
            lblpageSubtitle.Text = AppMsg.CardVerificationSubtitle;
            lblCPF.Text = AppMsg.APP0758;
            lblBarcode.Text = AppMsg.APP0757;
            btnCheck.Text = AppMsg.btnCheck;
            btnCheck.Clicked += OnClickVerificar;
            lblCellphone.Text = AppMsg.App_ViewHelpPhoneLabel;
            lblLoading.Text = AppMsg.APP0026;
        }

        private void TxtCpf_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtCpf = sender as Entry;
            ApplyTaxNumberMask(sender, e);
            // Must run before ValidateCpfField, which casts the stored nullable colors and would
            // throw if they were still null.
            StoreDefaultColorsEntry(txtCpf);
            ValidateCpfField();
            EnableOrDisableCheckButton();
        }

        private void TxtBarcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBarcode = sender as Entry;
            ApplyBarcodeMask(sender, e);
            StoreDefaultColorsEntry(txtBarcode);
            // Nine characters is the full barcode, since ApplyBarcodeMask keeps at most nine
            // digits.
            BarcodeFieldFilled = txtBarcode.Text.Length == 9;
            txtBarcode.TextColor = BarcodeFieldFilled ? (Color) DefaultEntryColor : txtBarcode.TextColor;
            if (BarcodeFieldFilled)
            {
                txtCellphone.Focus();
            }
            EnableOrDisableCheckButton();
        }

        private void TxtCellphone_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtCellPhone = sender as Entry;
            PhoneNumberMask(sender, e);
            StoreDefaultColorsEntry(txtCellPhone);
            // Fifteen characters is a fully masked 11-digit number such as "(11) 98765-4321".
            CellphoneFieldFilled = txtCellPhone.Text.Length == 15;
            txtCellphone.TextColor = CellphoneFieldFilled ? (Color) DefaultEntryColor : txtBarcode.TextColor;
            EnableOrDisableCheckButton();
            if (CellphoneFieldFilled)
            {
                txtCellphone.Unfocus();
            }
        }

        /// <summary>
        /// Async void event handler; the page stays dimmed from DisabledContent until an
        /// EnableContent call restores it.
        /// </summary>
        async void OnClickVerificar(object sender, EventArgs args)
        {

            await DisabledContent();

            JsonBase ret = await GetCardByIdentifierAsync();

            if (ret.Success)
            {
                // ret.Message carries the card as JSON when the lookup succeeds.
                Card = JsonConvert.DeserializeObject<CardModel>(ret.Message);

                if (Card.Status == CardStatus.Active)
                {
                    await DisplayAlert(
                        AppMsg.APP_AlertTitleWarning,
                        AppMsg.CardIsAlreadyActive,
                        AppMsg.APP_AlertActionTextOkay);

                    EnableContent();
                    return;
                }
                else
                {
                    var isHolderHasAccount = await IsHolderHasAccount();

                    if (!isHolderHasAccount)
                    {
                        await DisplayAlert(
                            AppMsg.APP_AlertTitleWarning,
                            AppMsg.CardHolderNotHasAccount,
                            AppMsg.APP_AlertActionTextOkay);

                        EnableContent();
                        return;
                    }

                    // The user lookup runs only when no CPF is stored in LoginProvider. If the
                    // user exists, the flow sends them to the login page; if the lookup fails, it
                    // continues to the card steps below.
                    if (LoginProvider.SocialSecurity == null)
                    {
                        var ret2 = await GetUserGenericAsync();

                        if (ret2.Success)
                        {
                            await Navigation.PushAsync(new UserHasLogin(txtCPF.Text));

                            EnableContent();
                            return;
                        }
                    }

                    if (Card.SubType == CardSubType.Unnamed)
                    {
                        await Navigation.PushAsync(new CardForm(Card.IdentifierCard, txtCPF.Text, txtCellphone.Text));
                    }
                    else
                    {
                        // Asks the service to send a token to the typed phone number; the
                        // validator page then takes the card identifier and the masked CPF.
                        JsonBase ret3 = await CardService.GenerateCardToken(new JsonGenerateCardToken()
                        {
                            IdentifierCard = Card.IdentifierCard,
                            CellPhone = txtCellphone.Text,
                            DefaultUserId = 1,
                            Mail = null,
                            SendToken = true
                        });

                        if (ret3.Success)
                        {
                            var model = new Models.Money.Card.InputBindUnnamedCardModel
                            {
                                IdentifierCard = Card.IdentifierCard,
                                HolderTaxNumber = txtCPF.Text
                            };
                            await Navigation.PushAsync(new CardTokenValidator(model, Card.SubType));
                        }
                        else
                        {
                            await DisplayAlert(
                                AppMsg.APP_AlertTitleError,
                                AppMsg.CardNotFoundOrNotExists,
                                AppMsg.APP_AlertActionTextOkay);
                        }

                    }
                }
            }
            else
            {
                await DisplayAlert(
                    AppMsg.APP_AlertTitleError,
                    AppMsg.CardNotFoundOrNotExists,
                    AppMsg.APP_AlertActionTextOkay);
            }
            await EnableContent();
        }

        void StoreDefaultColorsEntry(Entry entry)
        {
            // ?? keeps the first captured value, so later calls never overwrite it with a colored
            // state such as the danger background.
            DefaultEntryColor = DefaultEntryColor ?? entry.TextColor;
            DefaultEntryBackgroundColor = DefaultEntryBackgroundColor ?? entry.BackgroundColor;
        }

        void ValidateCpfField()
        {
            CpfFieldFilled = false;

            // Fourteen characters means the mask has produced all 11 digits, as in
            // "123.456.789-01"; shorter text leaves the flag false and the colors unchanged.
            var fieldLength = (txtCPF.Text.Length == 14);

            if (!fieldLength) return;

            // The validator's result is compared through its string form against "True".
            var isTaxNumber = (TextFormatter.TaxNumberValidatior(txtCPF.Text).ToString() == "True");

            if (isTaxNumber)
            {
                CpfFieldFilled = true;
                txtCPF.BackgroundColor = (Color)DefaultEntryBackgroundColor;
                txtCPF.TextColor = (Color)DefaultEntryColor;
                txtBarcode.Focus();
            }
            else
            {
                // Invalid CPFs are shown with the app's "danger" resource as background and white
                // text; the flag stays false.
                txtCPF.BackgroundColor = (Color)Application.Current.Resources["danger"];
                txtCPF.TextColor = Color.White;
            }
        }

        void ApplyTaxNumberMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;

            // Setting entry.Text below raises TextChanged again. On that pass the mask yields the
            // same text, so the entry.Text check stops the loop.
            if (args.NewTextValue != args.OldTextValue)
            {

                var entry = (Entry)sender;

                string text = Regex.Replace(args.NewTextValue, "[^0-9]", "");

                // Padding to 11 lets the Insert calls below always find their positions. For
                // "1234" the inserts produce "123.4  .   -  ", and TrimEnd strips the trailing
                // spaces and separators, leaving "123.4".
                text = text.PadRight(11);

                if (text.Length > 11)
                    text = text.Remove(11);
                // For "12345678901": "." at 3 gives "123.45678901", "." at 7 gives
                // "123.456.78901", and "-" at 11 gives "123.456.789-01".
                text = text.Insert(3, ".")
                    .Insert(7, ".")
                    .Insert(11, "-")
                    .TrimEnd('.', '-', ' ');

                if (entry.Text != text)
                    entry.Text = text;

            }
        }

        void ApplyBarcodeMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;

            if (args.NewTextValue != args.OldTextValue)
            {

                var entry = (Entry)sender;

                string text = Regex.Replace(args.NewTextValue, "[^0-9]", "");

                // Pads and then truncates so the text holds at most nine digits; the padding is
                // trimmed off again before it is written back.
                text = text.PadRight(9);

                if (text.Length > 9)
                    text = text.Remove(9);

                if (entry.Text != text)
                    entry.Text = text.Trim();

            }
        }

        void EnableCheckButton()
        {
            btnCheck.IsEnabled = true;
        }

        void DisableCheckButton()
        {
            btnCheck.IsEnabled = false;
        }

        void EnableOrDisableCheckButton()
        {

            if (CpfFieldFilled && BarcodeFieldFilled && CellphoneFieldFilled)
            {
                EnableCheckButton();
            }
            else
            {
                DisableCheckButton();
            }

        }

        /// <summary>
        /// Contains no await, so it completes synchronously; it returns a Task only so callers can
        /// await it.
        /// </summary>
        async Task DisabledContent()
        {
            MainContent.IsEnabled = false;
            MainContent.Opacity = 0.2;
            actLoading.IsVisible = true;
        }

        async Task EnableContent()
        {
            MainContent.IsEnabled = true;
            MainContent.Opacity = 1;
            actLoading.IsVisible = false;
        }

        async Task<JsonReturnGetUserGeneric> GetUserGenericAsync()
        {
            JsonReturnGetUserGeneric ret = await UserService.GetUserGeneric(MapJsonGetUserGeneric());

            return ret;
        }

        async Task<JsonBase> GetCardByIdentifierAsync()
        {
            JsonBase ret = await CardService.GetCardByIdentifier(new JsonGetCardByIdentifier
            {
                IdentifierCard = txtBarcode.Text
            });

            return ret;
        }

        async Task<bool> IsHolderHasAccount()
        {
            JsonBase ret = await AccountService.GetAccountByIdentifierCardAndTaxNumber(new JsonGetAccountByIdentifierCardAndTaxNumber()
            {
                IdentifierCard = Card.IdentifierCard,
                TaxNumber = Regex.Replace(txtCPF.Text, "[^0-9]", string.Empty)
            });

            return ret.Success;
        }

        JsonGetUserGeneric MapJsonGetUserGeneric()
        {
            // Value on the nullable business unit and wallet IDs throws InvalidOperationException
            // if the fetched card lacks them.
            return new JsonGetUserGeneric()
            {
                LoginToQuery = Regex.Replace(txtCPF.Text, "[^0-9]", string.Empty),
                PersonGroupId = 0,
                PrimaryBusinessUnitId = Card.BusinessUnit.PrimaryBusinessUnit.Id.Value,
                WalletId = Card.BusinessUnit.Wallet.Id.Value,
                SocialSecurity = txtCPF.Text
            };
        }

        void PhoneNumberMask(object sender, EventArgs e)
        {
            var args = e as TextChangedEventArgs;

            if (args.NewTextValue != args.OldTextValue)
            {

                var entry = (Entry)sender;

                // Only the first 11 digits (area code plus number) are kept. For "11987654321",
                // "(" at 0, ")" at 3, " " at 4 and "-" at 10 give "(11) 98765-4321". For shorter
                // input, TrimEnd drops the separators left in the padding.
                string text = Regex.Replace(args.NewTextValue, "[^0-9]", "").PadRight(13);

                if (text.Length > 11)
                    text = text.Remove(11);

                text = text.Insert(0, "(").Insert(3, ")").Insert(4, " ").Insert(10, "-").TrimEnd('.', '-', ' ', '+', '(', ')');

                if (entry.Text != text)
                    entry.Text = text;

            }
        }

        void ApplyValueTxtCpfWithMask(string cpf)
        {
            // Parsing to a number and formatting with the mask restores leading zeros:
            // "01234567890" becomes "012.345.678-90". Text with non-digits throws FormatException.
            txtCPF.Text = Convert.ToInt64(cpf).ToString(@"000\.000\.000\-00");
        }

    }
}
