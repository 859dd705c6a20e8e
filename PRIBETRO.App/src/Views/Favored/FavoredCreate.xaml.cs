/*
 * A Xamarin.Forms page collects the details of a new payee, either as a bank account or through a
 * tax-number or phone search. The `Type` field records which form is active. The radio and search
 * handlers set it, and `formIsFilled` reads it, gating the create button only in `Bank` mode.
 * Text-changed handlers rewrite the entries into masked, digit-only forms and then revalidate. A
 * masked value written back to `Text` raises the handler again, so each mask must produce the same
 * text on a second pass. The bank code is picked on a separate `ListSearch` page and read back in
 * `OnAppearing`.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Views.Favored;
using PRIBETRO.App.Views.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Favored
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoredCreate : ContentPage
    {
        /// <summary>
        /// Bank list handed to the `ListSearch` picker; `SetMainBanks` reorders it in place, so it
        /// must be loaded before that call.
        /// </summary>
        private List<BankModel> bankModels = null;

        bool isInCall = false;
        /// <summary>
        /// Holds the long id delivered by the "FavoredCreated" message registered in `Subscribe`.
        /// </summary>
        private long? Favored = null;
        int Ownership;
        /// <summary>
        /// Selects which validation applies: `formIsFilled` acts only when this is `Bank`, and the
        /// other modes leave the button as their click handlers set it.
        /// </summary>
        PRIBETRO.App.Code.FavoredType Type = new PRIBETRO.App.Code.FavoredType();
        PRIBETRO.App.Models.Favored.FavoredModel GarritiaFavored = null;
        static bool searchInProgress = false;

		public FavoredCreate (ContentPage context)		
		{
			// The XAML controls are built first so that the named entries exist before the rest of
			// the setup runs.
			InitializeComponent ();
            Initialize(context);
        }

        /// <summary>
        /// Moves the banks with the five listed codes to the front, in the order of `BankCodes`;
        /// every other bank keeps its relative order after them.
        /// </summary>
        private void SetMainBanks()
        {
            List<BankModel> principaisBancos = new List<BankModel>();

            List<string> BankCodes = new List<string>() { "341", "237", "001", "033", "104" };

            foreach (var bankCode in BankCodes)
            {
                // Only the first bank with each code is moved.
                var principalBanco = bankModels.FirstOrDefault(x => x.Code == bankCode);
                bankModels.Remove(principalBanco);
                principaisBancos.Add(principalBanco);
            }

            bankModels.InsertRange(0, principaisBancos);
        }

        protected override void OnAppearing()
        {
            // Runs again when the bank picker page is popped, copying the chosen bank's text from
            // the static `ListSearch.bankModel`; the resulting text change resets the branch and
            // account length limits.
            txtBankCode.Text = ListSearch.bankModel.Text;
            base.OnAppearing();
        }

        private void Subscribe()
        {
            // The flag lives on `FilterMessage`, not on this instance, so the subscription is
            // registered once, by the first page that calls this, and never by later pages.
            if (!FilterMessage.FavoredCreatedAssigned)
            {
                MessagingCenter.Subscribe<FavoredCreate, long>(this, "FavoredCreated", (sender, item) =>
                {
                    Favored = item;
                });

                FilterMessage.FavoredCreatedAssigned = true;
            }
        }

        private void formIsFilled()
        {
            // Required fields are checked in order, and the first empty one disables the button
            // and returns.
            if(Type == PRIBETRO.App.Code.FavoredType.Bank)
            {
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }
                else if (string.IsNullOrEmpty(txtTaxNumber.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }
                else if (string.IsNullOrEmpty(txtBankCode.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }
                else if (string.IsNullOrEmpty(txtBankBranch.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }
                else if (string.IsNullOrEmpty(txtBankAccount.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }
                else if (!string.IsNullOrEmpty(txtBankAccountDigit.Text))
                {
                    if(Regex.IsMatch(txtBankAccountDigit.Text, "^\\d+$"))
                    {
                        if (Convert.ToUInt64(txtBankAccountDigit.Text) < 0)
                        {
                            btnCreate.IsEnabled = false;
                            return;
                        }
                    }
                }
                else if (string.IsNullOrEmpty(txtBankAccountDigit.Text))
                {
                    btnCreate.IsEnabled = false;
                    return;
                }

                // The tax number needs at least 11 digits once punctuation is stripped:
                // "123.456.789-0" has 10 and keeps the button off, while "123.456.789-01" has 11
                // and passes.
                if (Regex.Replace(txtTaxNumber.Text, "[^\\d]", "").Length < 11)
                {
                    btnCreate.IsEnabled = false;
                    return;
                }

                btnCreate.IsEnabled = true;
            }
        }

        void txtTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Masking runs before validation, so the digit count checked in `formIsFilled` comes
            // from the masked text.
            taxNumberMask(sender, e);

            formIsFilled();
        }

        /// <summary>
        /// Keeps at most 14 digits and adds a separator before the digit at certain positions. Up
        /// to 11 digits: dots before digits 4 and 7, a dash before 10, so "12345678901" gives
        /// "123.456.789-01". With 12 to 14 digits: dots before 3 and 6, a slash before 9, a dash
        /// before 13, so "12345678000199" gives "12.345.678/0001-99".
        /// </summary>
        private void taxNumberMask(object sender, EventArgs e)
        {
            var _e = e as TextChangedEventArgs;
            // Unchanged or empty text is left alone, so clearing the field keeps it empty.
            if (_e.NewTextValue != _e.OldTextValue && !string.IsNullOrEmpty(_e.NewTextValue))
            {
                var entry = (Entry)sender;

                var value = Regex.Replace(_e.NewTextValue, "[^\\d]", "");

                if (value.Length > 14)
                {
                    value = value.Remove(14);
                }

                var result = string.Empty;
                var enableDash = value.Length > 11;
                int index = 1;

                foreach (char letter in value)
                {
                    if ((enableDash && (index == 3 || index == 6))
                        || ((!enableDash && (index == 4 || index == 7))))
                    {
                        result += ".";
                    }
                    else if (enableDash && index == 9)
                    {
                        result += "/";
                    }
                    else if ((enableDash && index == 13) || (!enableDash && index == 10))
                    {
                        result += "-";
                    }

                    result += letter;

                    index++;
                }

                // Setting the text raises `TextChanged` again, and masking the already masked
                // value gives the same string, so the second pass sets no new text and the cycle
                // stops.
                entry.Text = result;
            }
        }

        private void DisableContent()
        {
            // Dims the form and shows the loading indicator and an overlay over it;
            // `EnableContent` reverses all three settings.
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }

        private void txtBankCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The bank whose code text equals `AppMsg.txtBankCodeCaixaEconomica` allows a 5-digit
            // branch and 17 account characters (16 digits plus the dot added in
            // `txtBankAccount_TextChanged`); all others allow 4 and 11.
            if (txtBankCode.Text == AppMsg.txtBankCodeCaixaEconomica)
            {
                txtBankBranch.MaxLength = 5;
                txtBankAccount.MaxLength = 17;

            }
            else
            {
                txtBankBranch.MaxLength = 4;
                txtBankAccount.MaxLength = 11;
            }
        }

        private void txtBankBranch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var _e = e as TextChangedEventArgs;
            if (_e.NewTextValue != _e.OldTextValue)
            {
                // Parsing through `UInt64` drops leading zeros, so "0123" becomes "123"; the
                // entry's length limit keeps the digit string short.
                var value = Regex.Replace(_e.NewTextValue, "[^\\d]", "");

                if (value != "")
                    txtBankBranch.Text = Convert.ToUInt64(value).ToString();
                else
                    txtBankBranch.Text = value;
            }

            formIsFilled();
        }

        private void txtBankAccount_TextChanged(object sender, TextChangedEventArgs e)
        {
            var _e = e as TextChangedEventArgs;
            if (_e.NewTextValue != _e.OldTextValue)
            {
                var value = Regex.Replace(_e.NewTextValue, "[^0-9]", "");

                if (txtBankCode.Text == AppMsg.txtBankCodeCaixaEconomica)
                {
                    //Se for Caixa Econômica => 16 numeros (13 da conta, 2 tipo de operação(ficam concatenado a conta), 1 para o digito)
                    if (value.Length == 16 && value.IndexOf(".") == -1)
                    {
                        // For example, "1234567890123456" becomes "1234.567890123456", 17
                        // characters, which matches the length limit and moves focus to the digit
                        // entry.
                        txtBankAccount.Text = value.Insert(4, ".");
                    }

                    //Por causa da mascara, o caracter '.' também será contado no tamanho, o que fara com que quando completar
                    //16 números o maxLength se torne 17, por isso precisa verificar agora com o maxLength da Entry de 17, para
                    //pula para o proximo campo quando digito for inserido
                    if (txtBankAccount.Text.Length == txtBankAccount.MaxLength)
                    {
                        txtBankAccountDigit.Focus();
                    }
                }
                else
                {
                    txtBankAccount.Text = value;

                    //Para outros bancos verifica com maxLength de 11, porq a mascara suporta não adiciona pontos nos numeros
                    //e por tando complete com os 11 numeros pula para o proximo campo
                    if (value.Length == txtBankAccount.MaxLength)
                    {
                        txtBankAccountDigit.Focus();
                    }
                }

             }

            formIsFilled();
        }

        private void txtBankAccountDigit_TextChanged(object sender, TextChangedEventArgs e)
        {
            var _e = e as TextChangedEventArgs;
            if (_e.NewTextValue != _e.OldTextValue)
            {
                // The length checks below use the raw new text, not the stripped value: a second
                // character unfocuses the entry, and a third restores the previous text.
                txtBankAccountDigit.Text = Regex.Replace(_e.NewTextValue, "[^0-9]", "");

                if (_e.NewTextValue.Length == 2)
                {
                    txtBankAccountDigit.Unfocus();
                }
                else if(_e.NewTextValue.Length > 2)
                {
                    txtBankAccountDigit.Text = _e.OldTextValue;
                }
            }

            formIsFilled();
        }

        private void pickerAccountType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // On platforms other than iOS, choosing an account type moves focus on to the branch
            // entry.
            if (Device.RuntimePlatform != Device.iOS)
            {
                txtBankBranch.Focus();
            }

            formIsFilled();
        }

        /// <summary>
        /// Completion moves focus from name to tax number, and along the chain branch, account,
        /// digit.
        /// </summary>
        private void setFocusNextField(object sender, EventArgs e)
        {
            if (sender == txtName)
            {
                txtTaxNumber.Focus();
            }
            if (sender == txtBankBranch)
            {
                txtBankAccount.Focus();
            }
            if (sender == txtBankAccount)
            {
                txtBankAccountDigit.Focus();
            }
        }

        private void radioType_Clicked(object sender, EventArgs e)
        {
            if((sender as ItemRadio).CheckOrder == 0) {
                stkGarritiaInfos.IsVisible = true;
                stkBankInfos.IsVisible = false;
                btnCreate.IsEnabled = true;
                // Mode `Direta` needs no bank fields, so the button is enabled at once.
                Type = PRIBETRO.App.Code.FavoredType.Direta;
            }
            else
            {
                stkGarritiaInfos.IsVisible = false;
                stkBankInfos.IsVisible = true;
                // Bank mode starts with the button off until `formIsFilled` passes.
                btnCreate.IsEnabled = false;
                Type = PRIBETRO.App.Code.FavoredType.Bank;
            }

            // `Type` is set before clearing, so the `TextChanged` events raised by clearing
            // validate under the new mode.
            ClearEntrys();
        }

        /// <summary>
        /// Order 0 means the payee is someone else, and the fields are left editable. Otherwise the
        /// current user's name and tax number are filled in and locked. Ownership 0 or 1 is later
        /// sent by btnCreateClicked.
        /// </summary>
        private void radioOwnership_Clicked(object sender, EventArgs e)
        {
            if ((sender as ItemRadio).CheckOrder == 0)
            {
                txtName.Text = string.Empty;
                txtName.IsEnabled = true;
                txtTaxNumber.Text = string.Empty;
                txtTaxNumber.IsEnabled = true;
                txtName.Focus();
                Ownership = 0;
            }
            else
            {
                    txtName.Text = LoginProvider.CurrentNamePersonGroup;
                    txtName.IsEnabled = false;
                    // Setting the text raises `txtTaxNumber_TextChanged`, which masks the stored
                    // tax number and revalidates.
                    txtTaxNumber.Text = LoginProvider.CurrentTaxNumberPersonGroup;
                    txtTaxNumber.IsEnabled = false;
                    Ownership = 1;
            }
        }

        private void Handle_PhoneChanged(object sender, TextChangedEventArgs e)
        {
            PhoneNumberMask(sender, e);
        }

        private void txtSearchTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            taxNumberMask(sender, e);
        }

        /// <summary>
        /// Pads the digits to 16 with spaces so every insert position exists, then trims the
        /// trailing spaces and punctuation. For example, "11987654321" becomes "(11) 9 8765-4321",
        /// and a partial "119" becomes "(11) 9".
        /// </summary>
        private void PhoneNumberMask(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            if (e.NewTextValue.Length > 16)
            {
                entry.Text = e.OldTextValue;
            }

            var justNumbers = Regex.Replace(e.NewTextValue, "[^0-9]", "");

            justNumbers = justNumbers.PadRight(16);

            if (justNumbers.Length > 16)
            {
                justNumbers = justNumbers.Remove(16);
            }

            justNumbers = justNumbers.Insert(0, "(")
            .Insert(3, ")")
            .Insert(4, " ")
            .Insert(6, " ")
            .Insert(11, "-")
            .TrimEnd(new char[] { ' ', '.', ',', '-', '(', ')' });

            // Writing only when the text differs stops the `TextChanged` event from firing again
            // with the same value.
            if (entry.Text != justNumbers)
            {
                entry.Text = justNumbers;
            }
        }

        private void cpfSearch_Clicked(object sender, EventArgs e)
        {
            lblPhoneNumberX.IsVisible = false;
            txtPhoneNumberX.IsVisible = false;
            lblSearchTaxNumber.IsVisible = true;
            txtSearchTaxNumber.IsVisible = true;
            lblNameSearch.IsVisible = true;
            txtNameSearch.IsVisible = true;
            // Search modes are not gated by `formIsFilled`, so the button is enabled directly;
            // tax-number search uses type `Direta`.
            btnCreate.IsEnabled = true;
            ClearEntrys();
            Type = PRIBETRO.App.Code.FavoredType.Direta;
        }

        private void phoneSearch_Clicked(object sender, EventArgs e)
        {
            lblPhoneNumberX.IsVisible = true;
            txtPhoneNumberX.IsVisible = true;
            lblSearchTaxNumber.IsVisible = false;
            txtSearchTaxNumber.IsVisible = false;
            lblNameSearch.IsVisible = false;
            txtNameSearch.IsVisible = false;
            btnCreate.IsEnabled = true;
            ClearEntrys();
            // Phone search uses type `Other` and shows only the phone entry.
            Type = PRIBETRO.App.Code.FavoredType.Other;
        }

        private void ClearEntrys()
        {
            txtBankAccount.Text = String.Empty;
            txtBankAccountDigit.Text = string.Empty;
            txtBankBranch.Text = string.Empty;
            txtName.Text = string.Empty;
            txtNameSearch.Text = String.Empty;
            txtPhoneNumberX.Text = string.Empty;
            txtSearchTaxNumber.Text = String.Empty;
            txtTaxNumber.Text = String.Empty;
            // Clearing the bank code also resets the branch and account length limits to the 4/11
            // values.
            txtBankCode.Text = string.Empty;
        }

        async void txtBankCode_Tapped(object sender, EventArgs e)
        {           
            // The bank picked on this page is read back in `OnAppearing` through
            // `ListSearch.bankModel`.
            await Navigation.PushAsync(new Shared.ListSearch(bankModels));
        }
    }
}
