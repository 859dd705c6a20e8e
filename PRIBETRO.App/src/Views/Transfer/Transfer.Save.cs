/*
 * Handles the save and image buttons of the transfer page. Save parses the typed amount and builds
 * a MoneyTransferModel. It then asks the payment service whether the payment type needs token
 * authorization. If it does, or if the payee has no FavoredId yet, the model goes to the
 * GenerateToken page; otherwise a bank transfer out or an internal transfer is submitted directly
 * and the app returns to Index. The isInCall flag stops a second tap from starting a parallel
 * save, and DisabledContent and EnableContent bracket each path.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Models.Bank.JSON;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Models.Transfer;
using PRIBETRO.App.Models.Transfer.JSON;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Authorizations;
using PRIBETRO.App.Views.UploadImages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BankModel = PRIBETRO.App.Models.Bank.BankModel;
using JsonBank = PRIBETRO.App.Models.Bank.JSON.JsonBank;

namespace PRIBETRO.App.Views.Transfer
{
    public partial class Transfer : ContentPage
    {
        private async void OnClick_btnSave(object sender, EventArgs e)
        {
            // The flag is checked and set under the lock so two quick taps cannot both pass; it is
            // cleared in finally, so every early return below also releases it.
            lock (this)
            {
                if (this.isInCall)
                {
                    return;
                }
                this.isInCall = true;
            }

            try
            {
                this.DisabledContent();
                // Fetched before the confirmation so the no-token branch can reuse it; the token
                // branch fetches its own list again.
                JsonBank jsonBank = await FavoredService.GetBankListAsync();
                var confirmation = await BuscarDataTransferenciaCreditoDia();

                // When the confirmation step returns false, the page is re-enabled and nothing is
                // sent.
                if (!confirmation)
                {
                    this.EnableContent();
                    return;
                }

                // Splitting on runs of anything but digits and dots, then joining the pieces,
                // strips symbols and commas: "R$ 12,34" becomes "1234", which the division by 100
                // below turns into 12.34. Dots survive and are read by Convert.ToDecimal under the
                // current culture.
                string[] digitGroups = Regex.Split(txtValue.Text, "[^0-9\\.]+");
                string value = string.Empty;
                foreach (string text in digitGroups)
                {
                    value += text;
                }
                string description = txtDescription.Text ?? string.Empty;
                // A payee of type Bank (another bank) goes out as a money transfer. Every other
                // payee type is an internal transfer.
                PaymentType paymentType = (this.Favored.Type == FavoredType.Bank) ? PaymentType.MoneyTransferOut : PaymentType.InternalTransfer;
                // A transfer out uses ExpectedTransferDate when set and falls back to the picker
                // date; an internal transfer always uses the picker date. A new Guid per save
                // gives each submission its own Identifier.
                MoneyTransferModel transfer = new MoneyTransferModel
                {
                    Login = LoginProvider.SocialSecurity,
                    Token = LoginProvider.Token,
                    UseIpAddress = IPProvider.IP,
                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                    Value = (Convert.ToDecimal(value) / 100M),
                    DueDate = DateTime.Now.Date,
                    PaymentDate = ((paymentType != PaymentType.MoneyTransferOut) ? dtDate.Date : (this.ExpectedTransferDate ?? dtDate.Date)),
                    Tags = tags,
                    Description = description,
                    Identifier = Guid.NewGuid().ToString(),
                    FromBank = LoginProvider.Bank,
                    FromBankBranch = LoginProvider.BankBranch,
                    FromBankAccount = LoginProvider.BankAccount,
                    FromBankAccountDigit = LoginProvider.BankAccountDigit,
                    Images = inputPaymentImageModel.Images,
                    Type = this.Favored.Type
                };
                JsonCheckAutomaticAuthorization automaticAuthorization = await PaymentService.CheckAutomaticAuthorizationAsync(paymentType);
                // A failed check only re-enables the page, with no message shown.
                if (!Convert.ToBoolean(automaticAuthorization.Success))
                {
                    this.EnableContent();
                    return;
                }
                if (Convert.ToBoolean(automaticAuthorization.IsNecessaryToken))
                {
                    // A payee without a FavoredId is not stored yet, so it goes through
                    // GenerateToken here just as it does in the no-token branch.
                    if (this.Favored.FavoredId == null)
                    {
                        if(this.Favored.Type != FavoredType.Bank)
                        {
                            JsonBank bankGenerateToken = await FavoredService.GetBankListAsync();
                            if (bankGenerateToken.Success)
                            {
                                // When no bank has BankCode as its code, BankCode is taken to hold
                                // a bank name and is replaced by that bank's code. If no name
                                // matches either, First throws and the catch below shows the
                                // error.
                                if (bankGenerateToken.Banks.Find((BankModel x) => x.Code == this.Favored.BankCode) == null)
                                {
                                    this.Favored.BankCode = bankGenerateToken.Banks.First((BankModel x) => x.Name == this.Favored.BankCode).Code;
                                }
                                // FavoredId is set to 0 for this unsaved payee, and TaxNumber is
                                // reduced to digits, so "123.456.789-00" becomes "12345678900".
                                transfer.FavoredId = 0;
                                this.Favored.TaxNumber = Regex.Replace(this.Favored.TaxNumber, "[^\\d]", "");
                                await base.Navigation.PushAsync(new GenerateToken(transfer));

                                this.EnableContent();
                                return;
                            }

                            NavigationService.GoToErrorPage(bankGenerateToken);
                            this.EnableContent();
                            return;
                        }
                        // A Bank-type unsaved payee is passed to GenerateToken as an object along
                        // with the transfer, with no bank-code lookup.
                        await base.Navigation.PushAsync(new GenerateToken(this.Favored, transfer));

                        this.EnableContent();
                        return;
                    }
                    // A stored payee needs only its id on the transfer.
                    transfer.FavoredId = this.Favored.FavoredId.Value;
                    await base.Navigation.PushAsync(new GenerateToken(transfer));

                    this.EnableContent();
                    return;
                }
                else
                {
                    if (this.Favored.FavoredId == null)
                    {
                        if (this.Favored.Type != FavoredType.Bank)
                        {
                            // Same handling as the token branch, but it uses the bank list fetched
                            // at the start.
                            if(jsonBank.Success)
                            {
                                if (jsonBank.Banks.Find((BankModel x) => x.Code == this.Favored.BankCode) == null)
                                {
                                    this.Favored.BankCode = jsonBank.Banks.First((BankModel x) => x.Name == this.Favored.BankCode).Code;
                                }
                                transfer.FavoredId = 0;
                                this.Favored.TaxNumber = Regex.Replace(this.Favored.TaxNumber, "[^\\d]", "");
                                await base.Navigation.PushAsync(new GenerateToken(transfer));
                                
                                this.EnableContent();
                                return;
                            }

                            NavigationService.GoToErrorPage(jsonBank);
                            this.EnableContent();
                            return;
                        }
                        await Navigation.PushAsync(new GenerateToken(this.Favored, transfer));
                        
                        this.EnableContent();
                        return;
                    }
                    transfer.FavoredId = this.Favored.FavoredId.Value;

                    // A stored payee with no token needed is submitted here, to the transfer-out
                    // or the internal-transfer service depending on payee type.
                    if (this.Favored.Type == FavoredType.Bank)
                    {
                        JsonMoneyTransferOut jsonMoneyTransferOut = await PaymentService.GenerateMoneyTransferOutAsync(transfer);
                        if (jsonMoneyTransferOut.Success)
                        {
                            DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0136);
                            // On success the side menu is closed, the main page is replaced by
                            // Index with IsAuthorized set to true, and the stack is popped to
                            // root.
                            App.MasterDetailPage.IsPresented = false;
                            NavigationParam authorize = new NavigationParam("IsAuthorized", true);
                            NavigationService.SetMainPage<Index.Index>(new[]
								{
									authorize
								});
                            await base.Navigation.PopToRootAsync();

                            this.EnableContent();
                            return;
                        }
                        else
                        {
                            // A failed submission shows the error page built from the response and
                            // leaves the transfer unsent.
                            NavigationService.GoToErrorPage(jsonMoneyTransferOut);
                            this.EnableContent();
                            return;
                        }
                    }
                    else
                    {
                        JsonMoneyTransferOut jsonMoneyTransferOut2 = await PaymentService.GenerateInternalTransferAsync(transfer);
                        if (jsonMoneyTransferOut2.Success)
                        {
                            // Same success handling as the transfer out, with its own toast
                            // message.
                            DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.APP0279);
                            App.MasterDetailPage.IsPresented = false;
                            NavigationParam authorize2 = new NavigationParam("IsAuthorized", true);
                            NavigationService.SetMainPage<Index.Index>(new[]
								{
									authorize2
								});
                            await base.Navigation.PopToRootAsync();

                            this.EnableContent();
                            return;
                        }

                        NavigationService.GoToErrorPage(jsonMoneyTransferOut2);
                        this.EnableContent();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the flow, such as an unparsable amount or a failed bank-name
                // lookup, appears as an alert and the page is re-enabled. No navigation happens.
                await this.DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                this.EnableContent();
            }
            finally
            {
                lock (this)
                {
                    this.isInCall = false;
                }
            }
        }

        private async void OnClick_btnImages(object sender, EventArgs e)
        {
            // A payee of this bank uses the internal transfer image type, matching the payment
            // type chosen on save.
            ImageType imageType = ImageType.Transfer;
            if (this.Favored.Type != FavoredType.Bank)
            {
                imageType = ImageType.InternalTransfer;
            }
            // The same inputPaymentImageModel instance is passed, so its Images are the ones the
            // save copies into the transfer.
            await base.Navigation.PushAsync(new UploadImages.UploadImages(this, this.inputPaymentImageModel, imageType));
        }
    }
}
