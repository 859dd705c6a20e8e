using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Models.Bank.JSON;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Models.Transfer;
using PRIBETRO.App.Models.Transfer.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Favored;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Transfer
{
    public partial class Transfer : ContentPage
    {
        //--Liga o botão Cancelar e a consulta da tarifa (uma vez, pelo construtor)
        private void SubscribeButtons()
        {
            //--Botão Cancelar
            ToolbarItems[0].Clicked += async (sender, e) =>
            {
                //-- Pergunta se deseja cancelar a transferencia
                if (await DisplayAlert("Cancelar transferência", "Deseja cancelar a transferência para este favorecido?", "Sim", "Não"))
                {
                    //--Push modal
                    var mainPage = new NavigationPage(new FavoredMain())
                    {
                        BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["primary-color"],
                        BarTextColor = Color.White
                    };
                    // Replacing Detail puts a fresh payee list in its own navigation stack in
                    // place of the current one, so this page is left behind rather than popped.
                    App.MasterDetailPage.Detail = mainPage;
                }
            };

            //--Tarifa, ao sair do campo valor
            txtValue.Unfocused += async (sender, e) =>
            {
                // Any failure here lands in the catch: a text the currency parser rejects, the
                // bank list call, the rate query, or a result with Success false. The alert then
                // shows the message, and the controls are re-enabled below in every case.
                try
                {
                    //--Desabilita os controles da tela
                    DisabledContent();

                    //--Verifica o valor da operação
                    var valueOperation = Decimal.Parse(txtValue.Text, System.Globalization.NumberStyles.Currency);

                    //--Verifica se o favorecido é direta
                    bool favoredIsDirectaDirect = (Favored.Type == FavoredType.Direta);

                    //--Busca a lista de bancos e filtra o código do favorecido
                    string favoredBankCode = null;

                    // If the payee's bank code is not in the returned list, favoredBankCode stays
                    // null and is passed to the rate query as null.
                    var listBanksResult = await FavoredService.GetBankListAsync();
                    // Find returns the first bank whose Code equals the payee's code, or null when
                    // none matches.
                    BankModel bankSelected = listBanksResult.Banks.Find(b => (b.Code == Favored.BankCode));
                    if (bankSelected != null) favoredBankCode = bankSelected.Code;

                    //--Busca o valor da transferencia
                    JsonGetRateValueResult Result = await PaymentService.GetMoneyTransferRateValue(valueOperation,
                                                                                                   Favored.FavoredId.Value,
                                                                                                   favoredBankCode,
                                                                                                   Favored.BankBranch,
                                                                                                   Favored.BankAccount,
                                                                                                   Favored.BankAccountDigit,
                                                                                                   Favored.AccountType,
                                                                                                   favoredIsDirectaDirect);

                    //--Verifica se a consulta foi "ok"
                    if (!Result.Success)
                        throw new Exception(Result.Message);

                    // Reached only when the query succeeded; the fee is then shown formatted as
                    // currency for the current culture.
                    decimal favoredRateValue = Result.RateValue;

                    //--Exibe o valor da tarifa
                    this.txtRateValue.Text = favoredRateValue.ToString("C");
                }
                catch (Exception ex)
                {
                    // For a failed rate query this is the server's Result.Message, carried here by
                    // the exception thrown above.
                    await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                }

                //--Habilita os controles da tela
                EnableContent();
            };
        }

        /// <summary>
        /// Buscar os valores da data da transferencia
        /// </summary>
        private async Task<bool> BuscarDataTransferenciaCreditoDia()
        {
            //--Verifica se a data selecionada para a transferencia é igual a data atual
            if (this.dtDate.Date != DateTime.Now.Date)
                return true;

            //--Busca a data da transferencia
            this.ExpectedTransferDate = await PaymentService.GetExpectedDateMoneyTransferAsync(DateTime.Now,
                                                                                               Favored.BankCode,
                                                                                               Favored.AccountType);
            //--Verifica se a exibição de data para a remessa é a data atual
            if (DateTime.Now.Date == this.ExpectedTransferDate.Value.Date)
                return true;

            //--Exibe um alerta para o usuário informando que a data de transferencia sera alterada
            return await DisplayAlert(AppMsg.AppAlertAttention, AppMsg.AppAlertTransferOverCuttingSchedule, 
                                      AppMsg.APP_AlertActionTextOkay, AppMsg.ActionCancelation);
        }

        /// <summary>
        /// Control load content
        /// </summary>
        private async void LoadContent()
        {
            //--Metodo para carregar o Loading
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            // The subtitle pulses between full and half opacity, each step taking 500 ms, so the
            // sequence runs about 2.5 seconds and always ends fully visible.
            await pageSubtitle.FadeTo(0.50, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(0.50, 500, Easing.CubicInOut);
            await pageSubtitle.FadeTo(1, 500, Easing.CubicInOut);
        }
    }
}
