/*
 * Fills the dashboard with the current balance and the counts and totals of unauthorized items to
 * pay and to receive, fetched from DashboardService. When the IsAuthorized navigation parameter is
 * true, the page refreshes up to three times, five seconds apart, and stops early once the shared
 * _stop flag is set, which LoadDashboard does when the balance changes. The hardware back button
 * shows a warning on the first press and closes the app on the second.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Index
{
    public partial class Index : BaseContentPage, IMainNavigation
    {
        #region Initialize

        private async void btnExtract_Tapped()
        {
            NavigationService.SetMainPage<Extract.ExtractOfTheDay>();
        }

        private async void InicializeWithNavigationParams(params NavigationParam[] parameters)
        {
            inicialize();

            // SingleOrDefault throws if two parameters share this name, and a null parameters
            // array yields a null param, so polling is skipped.
            var param = parameters?.SingleOrDefault(x => x.Name == "IsAuthorized");
            if (param != null && Convert.ToBoolean(param.Value))
            {
                // Resetting the flag first keeps a value left by an earlier load from skipping the
                // loop, which waits at most 3 × 5 s = 15 s.
                _stop = false;
                for (int i = 0; i < 3 && !_stop; i++)
                {
                    await Task.Delay(5000);
                    GetDashboard();
                }
            }
        }

        #endregion

        #region Privates Methods

        /// <summary>
        /// Loads the dashboard summary
        /// </summary>
        private async void LoadDashboard()
        {
            // Content stays disabled during the fetch and is re-enabled after a successful load or
            // an exception.
            DisabledContent();

            // Current date
            lblCurrentDay.Text = DateTime.Now.ToString("D", new System.Globalization.CultureInfo("pt-BR")).ToUpperInvariant();

            try
            {
                var response = await DashboardService.GetDashboardSummaryAsync();
                if (response.Success)
                {
                    #region Qtd No 'A PAGAR'  NÃO AUTORIZADO
                    lblQuantityNotAuthorizedBillsToPay.Text = $"{response.Dashboard.TransactionQuantityToPay}";
                    #endregion

                    #region SALDO ATUAL

                    // Any change from the last stored balance ends the polling loop.
                    if (_balance != response.Dashboard.Balance)
                    {
                        _balance = response.Dashboard.Balance;
                        _stop = true;
                    }

                    // The :C format uses the current culture, while the date above is fixed to
                    // pt-BR.
                    lblCurrentBalance.Text = $"{response.Dashboard.Balance:C}";
                    #endregion

                    #region Valor No 'A PAGAR'  NÃO AUTORIZADO        
                    lblValueNotAuthorizedBillsToPay.Text = $"{response.Dashboard.TransactionTotalValueToPay:C}";
                    #endregion

                    #region Qtd No 'A RECEBER'  NÃO AUTORIZADO
                    lblQuantityNotAuthorizedBillsToReceive.Text = $"{response.Dashboard.TransactionQuantityToReceive}";
                    #endregion

                    #region Valor No 'A RECEBER'  NÃO AUTORIZADO
                    lblValueNotAuthorizedBillsToReceive.Text = $"{response.Dashboard.TransactionTotalValueToReceive:C}";
                    #endregion

                    EnableContent();
                    lblCurrentBlancePlaceholder.IsVisible = false;
                }
                else
                {
                    NavigationService.GoToErrorPage(response);
                }
            }
            catch (Exception exception)
            {
                EnableContent();
                await DisplayAlert(AppMsg.APP_AlertTitleError, exception.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private async void HardwareButtonIsPressed()
        {
            // Other CountBackPressed values do nothing, and only Android shows the warning toast.
            if (CountBackPressed == 1)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IToastMessage>().MakeMessage(AppMsg.AppAlertCloseApplication);
                }
            }
            else if (CountBackPressed == 2)
            {
                DependencyService.Get<ICloseApp>().CloseApplication();
            }
        }

        #endregion
    }
}
