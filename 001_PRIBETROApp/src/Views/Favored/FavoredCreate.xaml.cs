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
        private List<BankModel> bankModels = null;

        bool isInCall = false;
        private long? Favored = null;
        int Ownership;
        PRIBETRO.App.Code.FavoredType Type = new PRIBETRO.App.Code.FavoredType();
        PRIBETRO.App.Models.Favored.FavoredModel GarritiaFavored = null;
        static bool searchInProgress = false;

		public FavoredCreate (ContentPage context)		
		{
			InitializeComponent ();
            inicialize(context);
        }

        async void inicialize(ContentPage context)
        {
            
            (context as FavoredList).favoredCreate = this;
            SetMainBanks();
            Task.Run(() => { Subscribe(); });
        }

        /// <summary>
        /// Moves the five listed bank codes to the top of bankModels in the listed order, keeping
        /// the rest in their existing order.
        /// </summary>
        private void SetMainBanks()
        {
            List<BankModel> principaisBancos = new List<BankModel>();

            List<string> BankCodes = new List<string>() { "341", "237", "001", "033", "104" };

            foreach (var bankCode in BankCodes)
            {
                var principalBanco = bankModels.FirstOrDefault(x => x.Code == bankCode);
                bankModels.Remove(principalBanco);
                principaisBancos.Add(principalBanco);
            }

            bankModels.InsertRange(0, principaisBancos);
        }

        protected override void OnAppearing()
        {
            txtBankCode.Text = ListSearch.bankModel.Text;
            base.OnAppearing();
        }

        /// <summary>
        /// The static FilterMessage flag allows one subscription per app run, so only the first
        /// page instance receives "FavoredCreated". Later instances never update Favored through
        /// this path.
        /// </summary>
        private void Subscribe()
        {
            if (!FilterMessage.FavoredCreatedAssigned)
            {
                MessagingCenter.Subscribe<FavoredCreate, long>(this, "FavoredCreated", (sender, item) =>
                {
                    Favored = item;
                });

                FilterMessage.FavoredCreatedAssigned = true;
            }
        }

        async void btnCreate_Clicked(object sender, EventArgs e)
        {
            if (Type == PRIBETRO.App.Code.FavoredType.Bank)
            {
                CreateBankFavoredModel();
            }

            btnCreate.IsEnabled = false;

                if (bankModels == null || bankModels.Count == 0)
                {
                    var result = await GetBanksList();
                    if (result == null)
                    {
                        DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtBankNotFound, AppMsg.txtOk);
                        btnCreate.IsEnabled = true;
                    }
                }
        }

        /// <summary>
        /// The database read runs on a worker thread, so the blocking .Result waits there and not
        /// on the UI thread. The list is cached in bankModels as a side effect.
        /// </summary>
        private async Task<List<BankModel>> GetBanksList()
        {
            return await Task.Run(() => { 
                var cmd = App.DbFavors.NewCommand("PRC_PAA_LISTAR_BAN_SP");
                {
                    IEnumerable<BankModel> banks = cmd.ExecuteReaderAsync<BankModel>().Result;

                    bankModels = banks.ToList();

                    return bankModels;
                }
            });
        }

        /// <summary>
        /// Only the bank form is validated here. Each required empty field disables the create
        /// button and returns early, so the button is enabled only if every check passes.
        /// </summary>
        private void formIsFilled()
        {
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

                // The tax number needs at least 11 digits once separators are removed. That covers
                // both the 11-digit and 14-digit forms.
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
            taxNumberMask(sender, e);

            formIsFilled();
        }

        /// <summary>
        /// Masks a Brazilian tax number as the user types, choosing the layout by digit count. Up
        /// to 11 digits it is "12345678901" -&gt; "123.456.789-01"; 12 to 14 digits switch to
        /// "12345678000195" -&gt; "12.345.678/0001-95". Extra digits beyond 14 are dropped.
        /// </summary>
        private void taxNumberMask(object sender, EventArgs e)
        {
            var _e = e as TextChangedEventArgs;
            // Assigning entry.Text below raises TextChanged again, so the equal-text check keeps
            // the second pass from reformatting. Empty text is left untouched so the field can be
            // cleared.
            if (_e.NewTextValue != _e.OldTextValue && !string.IsNullOrEmpty(_e.NewTextValue))
            {
                var entry = (Entry)sender;

                var value = Regex.Replace(_e.NewTextValue, "[^\\d]", "");

                if (value.Length > 14)
                {
                    value = value.Remove(14);
                }

                var result = string.Empty;
                // The separator positions depend on the total length, so the whole value is
                // reformatted on every change and not just the last character.
                var enableDash = value.Length > 11;
                int index = 1;

                foreach (char letter in value)
                {
                    // The index counts digits from 1, and each separator goes in front of the
                    // digit at that index.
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

                entry.Text = result;
            }
        }

        private void DisableContent()
        {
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

        /// <summary>
        /// The bank code decides how long the branch and account fields may be: 5 and 17 for the
        /// code in txtBankCodeCaixaEconomica, otherwise 4 and 11.
        /// </summary>
        private void txtBankCode_TextChanged(object sender, TextChangedEventArgs e)
        {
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
                // Parsing through UInt64 strips leading zeros, e.g. "0123" becomes "123".
                // MaxLength keeps the digit count far below the UInt64 overflow.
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
                        // With 16 digits the dot goes after the fourth one, e.g. "0001" + "." +
                        // twelve more digits. That gives 17 characters, which matches the
                        // MaxLength set for this bank.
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
                    // Other banks keep digits only, so the digit count alone is compared with
                    // MaxLength to move focus on.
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
                txtBankAccountDigit.Text = Regex.Replace(_e.NewTextValue, "[^0-9]", "");

                // Two characters complete the check digit and close the keyboard. A third
                // keystroke restores the previous text, so the field never holds more than two
                // characters.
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
            // On every platform except iOS, choosing an account type moves focus to the branch
            // field.
            if (Device.RuntimePlatform != Device.iOS)
            {
                txtBankBranch.Focus();
            }

            formIsFilled();
        }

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

        /// <summary>
        /// Runs only once the masked phone fills the field's MaxLength. Numbers starting with "11"
        /// go straight to the account-person check. All others first look for an existing platform
        /// favored by phone.
        /// </summary>
        async void validatePhoneNumber()
        {
            if (!string.IsNullOrEmpty(txtPhoneNumberX.Text))
            {
                if (txtPhoneNumberX.Text.Length == txtPhoneNumberX.MaxLength)
                {
                    var phone = Regex.Replace(txtPhoneNumberX.Text, "[^\\d]", "");

                    if(phone.StartsWith("11"))
                    {
                        DisableContent();

                        var result = await FavoredProvider.RequestCheckAccountPersonPhoneNumber(phone, App.LoginController.User);

                        if(result.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                        {
                            DisplayAlert(AppMsg.txtAlert, result.MessageError, AppMsg.txtOk);
                            EnableContent();
                            return;
                        }
                        else
                        {
                            AskToCreateFavored(true);
                        }
                    }
                    else
                    {
                        GarritiaFavored = await FavoredProvider.RequestFavoredFilter(phone, Code.FavoredFilter.Telefone);

                        if(GarritiaFavored != null)
                        {
                            DisableContent();
                            var accounts = new List<FavoredBankModel>();

                            foreach(var _account in GarritiaFavored.Accounts)
                            {
                                var bank = new BankModel();

                                if (!FilterMessage.BankFilterAssigned)
                                {
                                    FilterMessage.BankFilterAssigned = true;
                                }

                                bank = await bank.BankGarritiaConsult(_account);
                                // Accounts whose bank lookup returns null or the "000"/"ERROR"
                                // marker are left out. If none remain, the favored is not saved.
                                if(bank != null && !(bank.Code == "000" && bank.Name == "ERROR"))
                                {
                                    accounts.Add(new FavoredBankModel(){
                                        BankBranch = _account.Branch,
                                        Bank = bank,
                                        BankAccount = _account.Account,
                                        BankAccountType = (AccountType)_account.Type,
                                        BankAccountTypeString = _account.TypeText,
                                        GarritiaFavoredId = _account.Id
                                    });
                                }
                            }

                            GarritiaFavored.Accounts = accounts;

                            if(GarritiaFavored.Accounts.Count == 0)
                            {
                                DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtBankNotFound, AppMsg.txtOk);
                                EnableContent();
                                return;
                            }

                            GarritiaFavored.Phone = phone;
                            SaveFavoredAsync(GarritiaFavored);
                        }
                        else
                        {
                            DisableContent();
                            var response = await FavoredProvider.RequestCheckAccountPersonPhoneNumber(phone, App.LoginController.User);
                            if(response.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                            {
                                EnableContent();
                                await DisplayAlert(AppMsg.txtAlert, response.MessageError, AppMsg.txtOk);
                            }
                            else
                            {
                                AskToCreateFavored(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// isInCall blocks re-entry while a registration request is pending. Failure paths clear it
        /// so the user can retry; some success paths leave it set because the page is popped.
        /// </summary>
        async void AskToCreateFavored(bool create)
        {
            if (!isInCall)
            {
                isInCall = true;

                if (create)
                {
                    string message = AppMsg.txtFavoredCreated;

                    if (Type == PRIBETRO.App.Code.FavoredType.Bank)
                    {
                        long accountType;
                        long.TryParse(pickerAccountType.SelectedType.ToString(), out accountType);

                        String template = PRIBETRO.App.Controller.FavoredBankController.CreateBankFavored(
                            txtName.Text,
                            Regex.Replace(txtTaxNumber.Text, @"[^0-9]", ""),
                            Ownership,
                            txtBankCode.Text,
                            accountType,
                            txtBankBranch.Text,
                            txtBankAccount.Text + '.' + txtBankAccountDigit.Text);

                        var resultBank = await FavoredBankProvider.RequestPaaService(template);

                        if (resultBank.ErrorCode == ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                        {
                            Dictionary<string, string> bankProperties = new Dictionary<string, string>
                        {
                            { "Banco", txtBankCode.Text}
                        };
                            Cadastro.InserirCadastro(bankProperties, "Favorito Criado", Code.EnumFilterType.Bank);

                            // Builds the relationship key from fixed slices of the account text:
                            // characters 4-11, then 12-15. These are followed by eight '0'
                            // characters and the tax-number digits, all joined with '-'.
                            var firstGuid = txtBankAccount.Text.Substring(4, 8);
                            var secondGuid = txtBankAccount.Text.Substring(12, 4);
                            var thirdGuid = new String('0', 8) + Regex.Replace(txtTaxNumber.Text, @"[^0-9]", "");
                            String guid = firstGuid + "-" + secondGuid + "-" + thirdGuid;

                            // Favored is set only by a "FavoredCreated" message received earlier.
                            // Without one, no relationship is stored.
                            if (Favored.HasValue)
                            {
                                await FavoredBankController.BankAccountRelationshipAsync(guid, Favored.Value);
                            }

                            if (thirdGuid != "" && thirdGuid != null)
                            {
                                message = AppMsg.txtFavoredCreatedWithTaxNumber;
                            }
                        }
                        else
                        {
                            DisplayAlert(AppMsg.txtTitleCadastrarFavorito, resultBank.MessageError, AppMsg.txtOk);
                        }

                        // This alert runs after both the success and the error branch, so on
                        // failure the user sees the error first and then this message.
                        await DisplayAlert(AppMsg.txtTitleCadastrarFavorito, message, AppMsg.txtOk);
                        ClearEntrys();
                        EnableContent();
                        Navigation.PopModalAsync();
                    }
                    else if (Type == PRIBETRO.App.Code.FavoredType.Direta)
                    {
                        var result = await FavoredProvider.SetFavored(txtPhoneNumberX.Text, txtSearchTaxNumber.Text,txtNameSearch.Text);
                        
                        if(result.ErrorCode == ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                        {
                            await DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtFavoredCreated, AppMsg.txtOk);
                            ClearEntrys();
                            EnableContent();
                            Navigation.PopModalAsync();
                        }
                        else
                        {
                            await DisplayAlert(AppMsg.txtTitleCadastrarFavorito, result.MessageError, AppMsg.txtOk);
                            isInCall = false;
                            EnableContent();
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Order 0 shows the platform search with the button already enabled. Any other order shows
        /// the bank form with the button disabled until formIsFilled passes.
        /// </summary>
        private void radioType_Clicked(object sender, EventArgs e)
        {
            if((sender as Views.Favored.ItemRadio).CheckOrder == 0) {
                stkGarritiaInfos.IsVisible = true;
                stkBankInfos.IsVisible = false;
                btnCreate.IsEnabled = true;
                Type = PRIBETRO.App.Code.FavoredType.Direta;
            }
            else
            {
                stkGarritiaInfos.IsVisible = false;
                stkBankInfos.IsVisible = true;
                btnCreate.IsEnabled = false;
                Type = PRIBETRO.App.Code.FavoredType.Bank;
            }

            ClearEntrys();
        }

        /// <summary>
        /// Order 0 means the payee is someone else, and the fields are left editable. Otherwise the
        /// current user's name and tax number are filled in and locked. Ownership 0 or 1 is later
        /// mapped in CreateBankFavoredModel.
        /// </summary>
        private void radioOwnership_Clicked(object sender, EventArgs e)
        {
            if ((sender as Views.Favored.ItemRadio).CheckOrder == 0)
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
        /// Formats up to 16 digits as a phone number. For example "11987654321" becomes "(11) 9
        /// 8765-4321", which is exactly 16 characters long.
        /// </summary>
        private void PhoneNumberMask(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            if (e.NewTextValue.Length > 16)
            {
                entry.Text = e.OldTextValue;
            }

            var justNumbers = Regex.Replace(e.NewTextValue, "[^0-9]", "");

            // Padding with spaces to 16 keeps every Insert index below in range even for short
            // input. The TrimEnd afterwards removes the padding and any trailing separators.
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

            // Only writes when the text differs, so the TextChanged raised by this write does not
            // loop.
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
            Type = PRIBETRO.App.Code.FavoredType.Other;
        }

        /// <summary>
        /// Clearing these fields raises their TextChanged handlers, which rerun the masks and
        /// formIsFilled.
        /// </summary>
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
            txtBankCode.Text = string.Empty;
        }

        async void txtBankCode_Tapped(object sender, EventArgs e)
        {           
            await Navigation.PushAsync(new Shared.ListSearch(bankModels, Code.SearchType.Bank));
        }

        /// <summary>
        /// Runs only when the masked tax number fills the field. Exactly 14 digits are searched as
        /// Cnpj, any other count as Cpf.
        /// </summary>
        async void ValidateTaxNumber()
        {
            if (!string.IsNullOrEmpty(txtSearchTaxNumber.Text))
            {
                if (txtSearchTaxNumber.Text.Length == txtSearchTaxNumber.MaxLength)
                {
                    var taxOnlyNumbers = Regex.Replace(txtSearchTaxNumber.Text, "[^\\d]", "");

                    if (taxOnlyNumbers.Length == 14)
                    {
                        DisableContent();

                        GarritiaFavored = await FavoredProvider.RequestFavoredFilter(taxOnlyNumbers, Code.FavoredFilter.Cnpj);

                        if (GarritiaFavored != null)
                        {
                            ValidateGetFavoredByTaxNumber(null, taxOnlyNumbers);
                        }
                        else
                        {
                            var result = await FavoredProvider.RequestCheckAccountPerson(taxOnlyNumbers, App.LoginController.User);

                            if (result.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                            {
                                DisplayAlert(AppMsg.txtAlert, result.MessageError, AppMsg.txtOk);
                                EnableContent();
                                return;
                            }
                            else if(result.Documents.Document == null)
                            {
                                AskToCreateFavored(true);
                            }
                            else
                            {
                                ValidateGetFavoredByTaxNumber(result, result.Documents.Document);
                            }
                        }
                        
                    }
                    else
                    {
                        DisableContent();
                        searchInProgress = false;

                        GarritiaFavored = await FavoredProvider.RequestFavoredFilter(taxOnlyNumbers, Code.FavoredFilter.Cpf);

                        if (GarritiaFavored != null)
                        {
                            ValidateGetFavoredByTaxNumber(null, taxOnlyNumbers);
                        }
                        else
                        {
                            var result = await FavoredProvider.RequestCheckAccountPerson(taxOnlyNumbers, App.LoginController.User);

                            if (result.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                            {
                                DisplayAlert(AppMsg.txtAlert, result.MessageError, AppMsg.txtOk);
                                EnableContent();
                                return;
                            }
                            else if (result.Documents.Document == null)
                            {
                                AskToCreateFavored(true);
                            }
                            else
                            {
                                ValidateGetFavoredByTaxNumber(result, result.Documents.Document);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A found favored is saved with its resolvable bank accounts unless Type is Other, where
        /// it is reported as already existing. Without a found favored, the account-person check
        /// decides the outcome.
        /// </summary>
        async void ValidateGetFavoredByTaxNumber(JsonFavoredModel jsonObject, string taxOnlyNumbers)
        {
            if (GarritiaFavored != null)
            {
                if (Type != PRIBETRO.App.Code.FavoredType.Other)
                {
                    var accounts = new List<FavoredBankModel>();
                    foreach (var _account in GarritiaFavored.Accounts)
                    {
                        var bank = new BankModel();

                        if (!FilterMessage.BankFilterAssigned)
                        {
                            FilterMessage.BankFilterAssigned = true;
                        }

                        bank = await bank.BankGarritiaConsult(_account);

                        if(bank != null)
                        { 
                            accounts.Add(new FavoredBankModel()
                            {
                                BankBranch = _account.Branch,
                                Bank = bank,
                                BankAccount = _account.Account,
                                BankAccountType = (AccountType)_account.Type,
                                BankAccountTypeString = _account.TypeText,
                                GarritiaFavoredId = _account.Id
                            });
                        }
                    }

                    GarritiaFavored.Accounts = accounts;

                    if (GarritiaFavored.Accounts.Count == 0)
                    {
                        DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtBankNotFound, AppMsg.txtOk);
                        EnableContent();
                        return;
                    }

                    GarritiaFavored.Cnpj = validateGetTaxNumber(taxOnlyNumbers, GarritiaFavored.Cpf, GarritiaFavored.Cnpj);

                    SaveFavoredAsync(GarritiaFavored);
                }
                else
                {
                    DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtFavoredExist, AppMsg.txtOk);
                    EnableContent();
                }
            }
            else
            {
                ValidateCheckAccountPerson(jsonObject, null, taxOnlyNumbers);
            }
        }

        /// <summary>
        /// When the check fails, a favored saved earlier with the same tax number is offered for
        /// confirmation. A returned document means the person belongs to a group and cannot be
        /// added.
        /// </summary>
        async void ValidateCheckAccountPerson(JsonCheckAccountPerson jsonCheckAccountPerson, JsonFavoredModel jsonObject, string taxOnlyNumbers)
        {
            if (jsonCheckAccountPerson == null)
            {
                var result = await FavoredProvider.RequestCheckAccountPerson(taxOnlyNumbers, App.LoginController.User);

                if (result.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                {
                    FavoredModel lastTaxNumber = FavoredModel.Where(p => p.tax_number == taxOnlyNumbers).FirstOrDefault();
                    if (lastTaxNumber == null)
                    {
                        await DisplayAlert(AppMsg.txtAlert, result.MessageError, AppMsg.txtOk);
                        EnableContent();
                        return;
                    }
                    else
                    {
                        string alertMsg = string.Format(AppMsg.txtConfirmCreateExistingFavoredCreate, System.Environment.NewLine, lastTaxNumber.name);
                        ConfirmFavoreWithTaxNumberHistory(alertMsg, lastTaxNumber);
                    }
                }
                else if(result.Documents.Document != null)
                {
                    DisplayAlert(AppMsg.txtFavoredTaxNumberError, AppMsg.txtFavoredIsGroup, AppMsg.txtOk);
                    EnableContent();
                }
                else
                {
                    // Cleared first so AskToCreateFavored is not skipped by a guard left set by an
                    // earlier call.
                    isInCall = false;
                    AskToCreateFavored(true);
                }
            }
            else
            {
                // Only the first empty field of Cpf and Cnpj receives the searched number.
                if (String.IsNullOrEmpty(jsonObject.Cpf))
                    jsonObject.Cpf = taxOnlyNumbers;
                else if (String.IsNullOrEmpty(jsonObject.Cnpj))
                    jsonObject.Cnpj = taxOnlyNumbers;

                isInCall = false;
                await DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtNoAccountList, AppMsg.txtOk);
                AskToCreateFavored(true);

                isInCall = false;
            }

            searchInProgress = false;
        }

        async void ValidatePhoneNumber()
        {
            validatePhoneNumber();
        }

        async void ValidateGetFavoredByPhoneNumberAsync(PRIBETRO.App.Models.Favored.JSON.JsonFavoredModel jsonObject, string justNumbers)
        {
            if (GarritiaFavored != null)
            {
                if (Type != PRIBETRO.App.Code.FavoredType.Other)
                {
                    var accounts = new List<FavoredBankModel>();
                    foreach (var _account in GarritiaFavored.Accounts)
                    {
                        var bank = new BankModel();

                        if (!FilterMessage.BankFilterAssigned)
                        {
                            FilterMessage.BankFilterAssigned = true;
                        }

                        bank = await bank.BankGarritiaConsult(_account);

                        if (bank != null)
                        {
                            accounts.Add(new FavoredBankModel()
                            {
                                BankBranch = _account.Branch,
                                Bank = bank,
                                BankAccount = _account.Account,
                                BankAccountType = (AccountType)_account.Type,
                                BankAccountTypeString = _account.TypeText,
                                GarritiaFavoredId = _account.Id
                            });
                        }
                    }

                    GarritiaFavored.Accounts = accounts;

                    if (GarritiaFavored.Accounts.Count == 0)
                    {
                        DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtBankNotFound, AppMsg.txtOk);
                        EnableContent();
                        return;
                    }

                    GarritiaFavored.Phone = justNumbers;

                    SaveFavoredAsync(GarritiaFavored);
                }
                else
                {
                    DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtFavoredExist, AppMsg.txtOk);
                    EnableContent();
                }
            }
            else
            {
                ValidateCheckAccountPersonPhoneNumberAsync(null, null, justNumbers);
            }

        }

        async void ValidateCheckAccountPersonPhoneNumberAsync(JsonCheckAccountPerson jsonCheckAccountPerson, PRIBETRO.App.Models.Favored.JSON.JsonFavoredModel jsonObject, string justNumbers)
        {
            if (jsonCheckAccountPerson == null)
            {
                var result = await FavoredProvider.RequestCheckAccountPersonPhoneNumber(justNumbers, App.LoginController.User);

                if (result.ErrorCode != ErrorReturn.Value.ErrorCodes.SUCCESS_CODE)
                {
                    var lastPhoneNumber = FavoredModel.Where(p => p.Phone == justNumbers).FirstOrDefault();
                    if (lastPhoneNumber == null)
                    {
                        DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtNoFavoreMessage, AppMsg.txtOk);
                        EnableContent();
                    }
                    else
                    {
                        string alertMsg = string.Format(AppMsg.txtConfirmCreateExistingFavoredCreate, System.Environment.NewLine, lastPhoneNumber.name);
                        ConfirmFavoredWithPhoneNumberHistory(alertMsg, lastPhoneNumber);
                    }
                }
                else if(result.Documents.Document != null)
                {
                    DisplayAlert(AppMsg.txtFavoredTaxNumberError, AppMsg.txtFavoredIsGroup, AppMsg.txtOk);
                    EnableContent();
                }
                else
                {
                    AskToCreateFavored(true);
                }

                isInCall = false;
            }
            else
            {
                DisplayAlert(AppMsg.txtTitleCadastrarFavorito, AppMsg.txtNoFavoreMessage, AppMsg.txtOk);

                EnableContent();

                isInCall = false;
            }

            searchInProgress = false;
        }

        /// <summary>
        /// Builds GarritiaFavored from the bank form. A tax number that validateGetTaxNumber does
        /// not return as Cnpj is stored as digit-only Cpf. An Ownership outside 0 and 1 leaves the
        /// model's default in place.
        /// </summary>
        private async void CreateBankFavoredModel()
        {
            GarritiaFavored = new PRIBETRO.App.Models.Favored.FavoredModel();

            GarritiaFavored.Name = txtName.Text;
            GarritiaFavored.Cnpj = validateGetTaxNumber(txtTaxNumber.Text);

            if (string.IsNullOrEmpty(GarritiaFavored.Cnpj))
                GarritiaFavored.Cpf = Regex.Replace(txtTaxNumber.Text, "[^\\d]", "");

            GarritiaFavored.Accounts = new List<FavoredBankModel>()
            {
                new FavoredBankModel()
                {
                    Bank = new BankModel(){
                        Code = txtBankCode.Text.Trim(),
                        ConvertNameForBankList = txtBankCode.Text.Trim()
                    },
                    BankAccountType = (PRIBETRO.App.Models.Favored.AccountType)Convert.ToUInt32(pickerAccountType.SelectedType),
                    BankBranch = txtBankBranch.Text.Trim(),
                    BankAccount = txtBankAccount.Text.Trim(),
                    BankAccountTypeString = pickerAccountType.SelectedItem != null ? pickerAccountType.SelectedItem.ToString() : String.Empty
                    
                }
            };

            switch(Ownership)
            {
                case 0:
                        GarritiaFavored.Ownership = PRIBETRO.App.Code.FavoredOwnership.Other;
                    break;
                case 1:
                        GarritiaFavored.Ownership = PRIBETRO.App.Code.FavoredOwnership.Own;
                    break;
            }
            
            GarritiaFavored.Type = Type;
        }

        /// <summary>
        /// This only resets isInCall. It does not send the favored anywhere.
        /// </summary>
        private async void SaveFavoredAsync(PRIBETRO.App.Models.Favored.FavoredModel garritiaFavored)
        {
            isInCall = false;
        }
    }
}
