/*
 * Shows and edits one saved favored (a payee's name, tax number and bank details) and saves or
 * deletes it through FavoredService. The constructor sets up the labels, then GetFavoredDetails
 * fills the pickers and entries from the model and the bank list from the service. While the form
 * loads, the permitValueChange flag keeps most change handlers quiet; once it is true, each edit
 * reformats its field and calls formIsFilled to switch the save button on or off. The save and
 * delete handlers share the isInCall flag, so only one of them talks to the service at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using PRIBETRO.App.Code;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Page = Xamarin.Forms.Page;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Entry = Xamarin.Forms.Entry;

namespace PRIBETRO.App.Views.Favored
{
    [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoredEdit : ContentPage
    {
        /// <summary>
        /// Shared by the save and delete handlers. Each sets it before calling the service and
        /// clears it in finally, so a second tap on either button does nothing until the first call
        /// ends.
        /// </summary>
        private bool isInCall = false;

        /// <summary>
        /// The model being edited. It is set once in GetFavoredDetails and then updated in place
        /// and sent to the service on save or delete.
        /// </summary>
        private PRIBETRO.App.Models.Favored.FavoredModel Favored;
        /// <summary>
        /// Banks as loaded from the service. The position of each bank in the list is its picker
        /// index minus one, because index 0 of the picker is a placeholder. Saving looks up the
        /// selected bank by name in this list.
        /// </summary>
        private List<PRIBETRO.App.Models.Bank.BankModel> banksList;

        /// <summary>
        /// While false, the branch, account, digit, picker and focus handlers do nothing, so
        /// filling the controls in code does not reformat fields, move focus or overwrite values.
        /// </summary>
        private Boolean permitValueChange;

        /// <summary>
        /// InitializeComponent must run first so the named controls exist before inicialize writes
        /// their texts. GetFavoredDetails is async void and is not awaited, so the constructor
        /// returns while the bank list is still loading.
        /// </summary>
        public FavoredEdit(PRIBETRO.App.Models.Favored.FavoredModel favored)
        {
            InitializeComponent();

            inicialize();

            GetFavoredDetails(favored);
        }

        private void inicialize()
        {
            // Keeps the content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);

            Title = PRIBETRO.App.Resources.AppMsg.APP0167;

            lblSameOwnership.Text   =   PRIBETRO.App.Resources.AppMsg.APP0164;

            lblName.Text            =   PRIBETRO.App.Resources.AppMsg.APP0161;
            lblTaxNumber.Text       =   PRIBETRO.App.Resources.AppMsg.APP0162;
            lblBankCode.Text        =   PRIBETRO.App.Resources.AppMsg.APP0077;
            lblAccountType.Text     =   PRIBETRO.App.Resources.AppMsg.APP0169;
            lblBankBranch.Text      =   PRIBETRO.App.Resources.AppMsg.APP0056;
            lblBankAccount.Text     =   PRIBETRO.App.Resources.AppMsg.APP0163;

            btnEdit.Text            =   PRIBETRO.App.Resources.AppMsg.APP0198;

            lblLoading.Text         =   PRIBETRO.App.Resources.AppMsg.APP0026;
        }

        public async void GetFavoredDetails(PRIBETRO.App.Models.Favored.FavoredModel favored)
        {
            try
            {
                // Dims the form and shows the loading overlay. EnableContent at the end removes it
                // whether loading worked or an exception was shown.
                DisabledContent();

                if (favored != null)
                {
                    Favored = favored;

                    // Adding items can raise the ownership picker's change event, so handlers are
                    // kept off while the "No"/"Yes" items go in at indexes 0 and 1.
                    permitValueChange = false;

                    pickerSameOwnership.Items.Add(PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionNo);
                    pickerSameOwnership.Items.Add(PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionYes);

                    // Handlers are on while the ownership index is set, so the change handler
                    // runs. For "Yes" it fills the name and tax number from the logged-in person
                    // group and locks both fields. For "No" it clears and unlocks them. The name
                    // is then written again from the model further down.
                    permitValueChange = true;

                    // The comparison ignores case. A model whose Ownership equals the APP0187 text
                    // gets index 0 ("No"); any other value gets index 1 ("Yes").
                    if (Favored.Ownership.ToLower() == PRIBETRO.App.Resources.AppMsg.APP0187.ToLower())
                    {
                        pickerSameOwnership.SelectedIndex = 0;
                    }
                    else
                    {
                        pickerSameOwnership.SelectedIndex = 1;
                    }

                    // Turned off again so that building the bank and account-type pickers and
                    // writing the entries does not trigger reformatting or focus changes.
                    permitValueChange = false;

                    banksList = await GetBanksList();

                    pickerBankCode.Items.Add(PRIBETRO.App.Resources.AppMsg.APP0087);

                    // The placeholder takes index 0, so the first bank is at index 1. For example,
                    // if the model's bank code matches the third bank in the list, the picker
                    // selects index 3.
                    int index = 1; //Primeiro indice referente ao picker.

                    foreach (PRIBETRO.App.Models.Bank.BankModel _bank in banksList)
                    {
                        pickerBankCode.Items.Add(_bank.Name);

                        if (_bank.Code == Favored.BankCode)
                        {
                            pickerBankCode.SelectedIndex = index;
                        }

                        index++;
                    }

                    foreach(var _item in BankingDataAccountTypeClass.GetBankingDataAccountType())
                    {
                        pickerAccountType.Items.Add(_item.Value.ToString());
                    }

                    // Only two cases are handled. A Normal account type selects index 0 and any
                    // other type selects index 1. This relies on the account-type items being
                    // added in that order.
                    if((int)PRIBETRO.App.Code.BankingDataAccountType.Normal == (int)Favored.AccountType)
                    {
                        pickerAccountType.SelectedIndex = 0;
                    }
                    else
                    {
                        pickerAccountType.SelectedIndex = 1;
                    }

                    txtName.Text = Favored.Name;
                    txtTaxNumber.Text = Favored.TaxNumber;

                    txtBankBranch.Text = Favored.BankBranch;
                    txtBankAccount.Text = Favored.BankAccount;
                    txtBankAccountDigit.Text = Favored.BankAccountDigit;

                    // From here on, user edits run the field handlers.
                    permitValueChange = true;

                    // Sets the save button state for the values just loaded.
                    formIsFilled();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }

            EnableContent();
        }

        private async void btnEdit_Clicked(object sender, EventArgs e)
        {
            if (!isInCall)
            {
                // The flag is checked again inside the lock, so a tap that passed the first check
                // while another call was claiming the flag still returns here.
                lock (this)
                {
                    if (isInCall)
                    {
                        return;
                    }
                    isInCall = true;
                }

                try
                {
                    // validateFormValues shows its own alert and returns false for a zero branch
                    // or an invalid CPF/CNPJ. In that case nothing is saved.
                    if (validateFormValues())
                    {
                        Favored.Login = PRIBETRO.App.Code.LoginProvider.SocialSecurity;
                        Favored.PersonGroupId = PRIBETRO.App.Code.LoginProvider.CurrentPersonGroupId;

                        Favored.Name = txtName.Text;
                        // The tax number is stored as digits only, without the mask shown in the
                        // entry.
                        string _taxNumber = Regex.Replace(txtTaxNumber.Text, "[^\\d]", "");
                        Favored.TaxNumber = _taxNumber;
                        // First throws if no bank has the selected name, and that exception ends
                        // up in the alert below. If two banks share a name, the first one's code
                        // is used.
                        Favored.BankCode = (banksList.First(x => x.Name == pickerBankCode.SelectedItem.ToString())).Code;
                        // The picker index is cast straight to the enum, so the order of the
                        // account-type items must match the enum values.
                        Favored.AccountType = (BankingDataAccountType)pickerAccountType.SelectedIndex;
                        Favored.BankBranch = txtBankBranch.Text;
                        Favored.BankAccount = txtBankAccount.Text;
                        Favored.BankAccountDigit = txtBankAccountDigit.Text;

                        PRIBETRO.App.Models.Favored.JSON.JsonNewFavored _jsonFavored = await PRIBETRO.App.Services.FavoredService.SaveFavoredAsync(Favored);

                        if (Convert.ToBoolean(_jsonFavored.Success))
                        {
                            // A new FavoredMain is put below the current root, and PopToRootAsync
                            // then pops everything above it. The result is a stack that holds only
                            // the refreshed list page.
                            Navigation.InsertPageBefore(new FavoredMain(), Navigation.NavigationStack[0]);
                            await Navigation.PopToRootAsync();

                            DependencyService.Get<PRIBETRO.App.Natives.IToastMessage>().MakeMessage(PRIBETRO.App.Resources.AppMsg.APP0360);
                        }
                        else
                        {
                            PRIBETRO.App.Services.NavigationService.GoToErrorPage(_jsonFavored);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                }
                finally
                {
                    // Runs after success, failure or an exception, so the buttons can be used
                    // again.
                    lock (this)
                    {
                        isInCall = false;
                    }
                }
            }
        }

        private async void DeleteFavored_Clicked(object sender, EventArgs e)
        {
            if (!isInCall)
            {
                lock (this)
                {
                    if (isInCall)
                    {
                        return;
                    }
                    isInCall = true;
                }

                try
                {
                    // Nothing is deleted unless the user answers "Yes" in the confirmation.
                    if (await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP0160, PRIBETRO.App.Resources.AppMsg.APP0189, PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionYes, PRIBETRO.App.Resources.AppMsg.APP_AlertTextActionNo))
                    {
                        if (Favored != null)
                        {
                            Favored.Login = PRIBETRO.App.Code.LoginProvider.SocialSecurity;
                            Favored.PersonGroupId = PRIBETRO.App.Code.LoginProvider.CurrentPersonGroupId;

                            var response = await PRIBETRO.App.Services.FavoredService.DeleteFavoredAsync(Favored, string.Empty);

                            if (response.Success == true)
                            {
                                DependencyService.Get<PRIBETRO.App.Natives.IToastMessage>().MakeMessage(response.Message);

                                //Retorna para principal de favoritos e remove tela de edição da pilha de navegação.
                                NavigationPage _NP = new NavigationPage(new FavoredMain()) { BarBackgroundColor = (Color)App.Current.Resources["primary-color"], BarTextColor = Color.White };

                                // Replacing the detail page with a new NavigationPage drops the
                                // whole current stack, including this edit page.
                                App.MasterDetailPage.Detail = _NP;
                            }
                            else
                            {
                                PRIBETRO.App.Services.NavigationService.GoToErrorPage(response);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                }
                finally
                {
                    lock (this)
                    {
                        isInCall = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the service's banks on success. If the service reports a failure, it opens the
        /// error page and returns null. If it throws, it shows an alert and returns null.
        /// </summary>
        private async Task<List<PRIBETRO.App.Models.Bank.BankModel>> GetBanksList()
        {
            try
            {
                var response = await PRIBETRO.App.Services.FavoredService.GetBankListAsync();

                if (Convert.ToBoolean(response.Success))
                {
                    return response.Banks;
                }
                else
                {
                    PRIBETRO.App.Services.NavigationService.GoToErrorPage(response);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
            }

            return null;
        }

        private void txtTaxNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The mask runs on every change, even while permitValueChange is false. That way the
            // tax number from the model or the login is masked as soon as it is written.
            taxNumberMask(sender, e);

            formIsFilled();
        }

        /// <summary>
        /// Keeps at most 14 digits and inserts separators by position. Up to 11 digits uses the CPF
        /// pattern: "12345678901" becomes "123.456.789-01". 12 to 14 digits uses the CNPJ pattern:
        /// "12345678000195" becomes "12.345.678/0001-95". Setting Text here raises TextChanged
        /// again, but the masked text gives back the same digits and the same output, so the text
        /// stops changing.
        /// </summary>
        private void taxNumberMask(object sender, EventArgs e)
        {
            TextChangedEventArgs _e = e as TextChangedEventArgs;

            if (_e.NewTextValue != _e.OldTextValue && !string.IsNullOrEmpty(_e.NewTextValue))
            {
                Entry _sender = (Entry)sender;

                string _text = Regex.Replace(_e.NewTextValue, "[^\\d]", "");

                if(_text.Length > 14)
                {
                    _text = _text.Remove(14);
                }

                string _value = string.Empty;

                bool _mascaraCpfCnpj = _text.Length > 11;

                int _ix = 1;

                foreach (char _item in _text)
                {
                    // _ix is the 1-based position of the digit about to be added. A separator goes
                    // in front of that digit, so separators appear only when enough digits follow
                    // them.
                    if (_mascaraCpfCnpj && (_ix == 3 || _ix == 6) || !_mascaraCpfCnpj && (_ix == 4 || _ix == 7))
                    {
                        _value += ".";
                    }
                    else if(_mascaraCpfCnpj && _ix == 9)
                    {
                        _value += "/";
                    }
                    else if(_mascaraCpfCnpj && _ix == 13 || !_mascaraCpfCnpj && _ix == 10)
                    {
                        _value += "-";
                    }

                    _value += _item;

                    _ix++;
                }

                _sender.Text = _value;
            }
        }

        /// <summary>
        /// The checks run in order and the first failing one disables the button. The button is
        /// enabled only when the name, tax number, branch, account and digit are all non-empty and
        /// the bank picker is not on the placeholder at index 0.
        /// </summary>
        private void formIsFilled()
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                btnEdit.IsEnabled = false;
            }
            else if (string.IsNullOrEmpty(txtTaxNumber.Text))
            {
                btnEdit.IsEnabled = false;
            }
            else if (pickerBankCode.SelectedIndex == 0)
            {
                btnEdit.IsEnabled = false;
            }
            else if (string.IsNullOrEmpty(txtBankBranch.Text))
            {
                btnEdit.IsEnabled = false;
            }
            else if (string.IsNullOrEmpty(txtBankAccount.Text))
            {
                btnEdit.IsEnabled = false;
            }
            else if (!string.IsNullOrEmpty(txtBankAccountDigit.Text) && Regex.IsMatch(txtBankAccountDigit.Text, "^\\d+$") && Convert.ToUInt64(txtBankAccountDigit.Text) < 0)
            {
                btnEdit.IsEnabled = false;
            }
            else if (string.IsNullOrEmpty(txtBankAccountDigit.Text))
            {
                btnEdit.IsEnabled = false;
            }
            else
            {
                btnEdit.IsEnabled = true;
            }
        }

        /// <summary>
        /// The overlay mask is shown together with the loading indicator and the content is faded.
        /// </summary>
        private void DisabledContent()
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

        private void txtBankBranch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (permitValueChange)
            {
                TextChangedEventArgs _e = e;

                if (_e.NewTextValue != _e.OldTextValue)
                {
                    // Non-digits are removed first. An all-non-digit input clears the field
                    // instead of reaching the number conversion.
                    string _text = Regex.Replace(_e.NewTextValue, "[^\\d]", "");

                    if (_text != "")
                    {
                        // Pads to four digits and keeps the first four. "12" becomes "0012" and
                        // "12345" becomes "1234". Leading zeros typed by the user survive because
                        // padding adds them back, for example "0012" becomes 12 and then "0012".
                        txtBankBranch.Text = Convert.ToUInt64(Regex.Replace(_e.NewTextValue, "[^\\d]", "")).ToString("D4").Substring(0, 4);
                    }
                    else
                    {
                        txtBankBranch.Text = _text;
                    }
                }

                formIsFilled();
            }
        }

        private void txtBankAccount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (permitValueChange)
            {
                TextChangedEventArgs _e = e;

                if (_e.NewTextValue != _e.OldTextValue)
                {
                    // The field is set to digits only. The length checks below use the incoming
                    // text before non-digits were removed.
                    txtBankAccount.Text = Regex.Replace(_e.NewTextValue, "[^0-9]", "");

                    // At exactly 9 characters focus jumps to the check-digit entry. A tenth
                    // character puts the old text back.
                    if (_e.NewTextValue.Length == 9)
                    {
                        txtBankAccountDigit.Focus();
                    }
                    else if (_e.NewTextValue.Length > 9)
                    {
                        txtBankAccount.Text = _e.OldTextValue; //Limita a digitação a 9 dígitos, inclusive digito verificador.
                    }
                }

                formIsFilled();
            }
        }

        private void txtBankAccountDigit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (permitValueChange)
            {
                TextChangedEventArgs _e = e;

                if (_e.NewTextValue != _e.OldTextValue)
                {
                    txtBankAccountDigit.Text = Regex.Replace(_e.NewTextValue, "[^0-9]", "");

                    // At 2 characters the keyboard is dismissed. A third character puts the old
                    // text back.
                    if (_e.NewTextValue.Length == 2)
                    {
                        txtBankAccountDigit.Unfocus();
                    }
                    else if (_e.NewTextValue.Length > 2)
                    {
                        txtBankAccountDigit.Text = _e.OldTextValue; //Limita a digitação a 2 dígitos, referente ao digito verificador.
                    }
                }

                formIsFilled();
            }
        }

        private void pickerSameOwnership_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (permitValueChange)
            {
                // Index 1 is "Yes", meaning the payee is the logged-in person group itself.
                if (pickerSameOwnership.SelectedIndex == 1)//Sim
                {
                    this.txtName.Text = PRIBETRO.App.Code.LoginProvider.CurrentNamePersonGroup;
                    this.txtName.IsEnabled = false;

                    //Bug para o iOS sendo necessário substituir a mascara pelo valor puro.
                    txtTaxNumber.TextChanged -= txtTaxNumber_TextChanged;

                    // Any stored mask is removed, then the digits are formatted with a custom
                    // numeric pattern whose zero placeholders keep leading zeros. For example,
                    // 12345678901 becomes "123.456.789-01". More than 11 digits uses the CNPJ
                    // pattern instead.
                    string _taxNumber = Regex.Replace(PRIBETRO.App.Code.LoginProvider.CurrentTaxNumberPersonGroup, "[^\\d]", "");

                    if (_taxNumber.Length > 11)
                    {
                        this.txtTaxNumber.Text = Convert.ToUInt64(_taxNumber).ToString(@"00\.000\.000\/0000\-00");
                    }
                    else
                    {
                        this.txtTaxNumber.Text = Convert.ToUInt64(_taxNumber).ToString(@"000\.000\.000\-00");
                    }

                    // The mask handler is attached again after the value is written, so later
                    // typing is masked as usual.
                    txtTaxNumber.TextChanged += txtTaxNumber_TextChanged;

                    this.txtTaxNumber.IsEnabled = false;
                }
                else//Não
                {
                    this.txtName.Text = string.Empty;
                    this.txtName.IsEnabled = true;

                    this.txtTaxNumber.Text = string.Empty;
                    this.txtTaxNumber.IsEnabled = true;

                    // For "No", both fields are cleared and unlocked, and focus goes to the name
                    // entry.
                    this.txtName.Focus();
                }

                formIsFilled();
            }
        }

        private void pickerBankCode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (permitValueChange)
            {
                // On platforms other than iOS, choosing a bank moves focus to the account type,
                // and choosing an account type moves focus to the branch.
                if (Device.RuntimePlatform != "iOS")
                {
                    pickerAccountType.Focus();
                }

                formIsFilled();
            }
        }

        private void pickerAccountType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (permitValueChange)
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    txtBankBranch.Focus();
                }

                formIsFilled();
            }
        }

        /// <summary>
        /// Moves focus in a chain: name, then tax number, then bank picker. A second chain goes
        /// branch, then account, then check digit. A sender not in either chain does nothing.
        /// </summary>
        private void setFocusNextField(object sender, EventArgs e)
        {
            if (permitValueChange)
            {
                if (sender == txtName)
                {
                    this.txtTaxNumber.Focus();
                }

                if (sender == txtTaxNumber)
                {
                    this.pickerBankCode.Focus();
                }

                if (sender == txtBankBranch)
                {
                    this.txtBankAccount.Focus();
                }

                if (sender == txtBankAccount)
                {
                    this.txtBankAccountDigit.Focus();
                }
            }
        }

        private bool validateFormValues()
        {
            // Reached only when the save button is enabled, so the branch is non-empty and holds
            // digits only. A value of "0000" gives 0, which the service is not sent. The alert is
            // not awaited, and false is returned right away.
            if (Convert.ToUInt64(txtBankBranch.Text) <= 0)
            {
                DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.APP0194, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);

                return false;
            }

            string _taxNumber = Regex.Replace(txtTaxNumber.Text, "[^\\d]", "");
            // The digit count picks the check. Up to 11 digits is validated as a CPF, and 12 to 14
            // digits as a CNPJ. Both failures show the same message.
            if (_taxNumber.Length <= 11)
            {
                if (!Validation.IsCpf(_taxNumber))
                {
                    DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.APP0195, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);

                    return false;
                }
            }
            else //cnpj
            {
                if (!Validation.IsCnpj(_taxNumber))
                {
                    DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.APP0195, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);

                    return false;
                }
            }

            return true;
        }
    }
}
