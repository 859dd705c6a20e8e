/*
 * Shows a summary of the bills chosen for authorization: how many there are, their total and the
 * account balance, then lets the user go on to token generation or open the list of selected
 * transactions. The constructor that takes the collection shows the count and total, subscribes to
 * "SelectedBills" messages and starts the balance fetch. GetBalance moves the page between
 * loading, error, insufficient-balance and ready states through the four state helpers.
 * OnAppearing recomputes the labels and enablement each time the page is shown, and OnResume
 * fetches the balance again.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using PRIBETRO.App.Views.Authorizations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToPay
{
    public partial class BillsToPaySummary : ContentPage, IMainNavigation
    {

        /// <summary>
        /// The same collection instance is handed to GenerateToken and SelectedTransactions, and
        /// the "SelectedBills" message handler removes items from it.
        /// </summary>
        public ObservableCollection<ItemToPayModel> SelectedItemsToAuthorize;

        //Esta variável informa se já existe uma chamada em execução, 
        //para ter o efeito visual do clique correndo corretamente
        private bool isInCall = false;

        public BillsToPaySummary()
        {
            InitializeComponent();
            inicializationItensResource();

            CreateEventTappedByLabel();
        }

        public BillsToPaySummary(ObservableCollection<ItemToPayModel> selectedItemsToAuthorize)
        {
            InitializeComponent();
            // Stays hidden until GetBalance finds the balance covers the total; only EnableContent
            // makes it visible again.
            btnNextPage.IsVisible = false;

            inicializationItensResource();

            SelectedItemsToAuthorize = selectedItemsToAuthorize;

            lblQtdDeTransacoes.Text = SelectedItemsToAuthorize.Count.ToString();
            // The "{0:C}" format uses the current culture's currency, so items of 10.50 and 4.50
            // show a total of 15 in that currency.
            lblTransactionsValue.Text = string.Format("{0:C}", selectedItemsToAuthorize.Sum(x => x.Value));
            lblTransactionsValue.HorizontalOptions = LayoutOptions.EndAndExpand;

            Subscribe();
            GetBalance();

            CreateEventTappedByLabel();
        }

        private void inicializationItensResource()
        {
            Title = AppMsg.APP0104;
            lblVerification.Text = AppMsg.APP0066;
            lblQuantityTransactions.Text = AppMsg.APP0067;
            lblTotalValue.Text = AppMsg.APP0053;
            lblBalanceDescription.Text = AppMsg.App_ViewExtractOfTheDayLabelBalance;
            btnNextPage.Text = AppMsg.App_BtnGenericNext;
            lblLoading.Text = AppMsg.APP0026;
            lblBalanceSelected.Text = AppMsg.APP0068;
        }

        private void Subscribe()
        {
            // Only messages sent with the BillsToPaySummary sender type and the "SelectedBills"
            // key reach this handler; an item whose ItemId is not in the list is ignored and
            // leaves the labels unchanged.
            MessagingCenter.Subscribe<BillsToPaySummary, ItemToPayModel>(this, "SelectedBills", (sender, item) =>
            {
                if (SelectedItemsToAuthorize.Any(x => x.ItemId.Equals(item.ItemId)))
                {
                    SelectedItemsToAuthorize.Remove(item);

                    lblQtdDeTransacoes.Text = SelectedItemsToAuthorize.Count.ToString();
                    lblTransactionsValue.Text = string.Format("{0:C}", SelectedItemsToAuthorize.Sum(x => x.Value));
                }
            });
        }

        protected override void OnAppearing()
        {
            // With at least one item the button and summary are enabled, and an empty list
            // disables both; the button's visibility is set separately by GetBalance.
            if (SelectedItemsToAuthorize.Count >= 1)
            {
                btnNextPage.IsEnabled = true;
                stkSummaryData.IsEnabled = true;
            }
            else
            {
                btnNextPage.IsEnabled = false;
                stkSummaryData.IsEnabled = false;
            }

            // Labels are rebuilt here because the collection may have changed while another page
            // was on top.
            lblQtdDeTransacoes.Text = SelectedItemsToAuthorize.Count.ToString();
            lblTransactionsValue.Text = string.Format("{0:C}", SelectedItemsToAuthorize.Sum(x => x.Value));

            base.OnAppearing();
        }

        /// <summary>
        /// Loading state: dims stkInfos to 0.2 opacity, shows the spinner and hides both the next
        /// button and the tappable count grid.
        /// </summary>
        private void DisabledContent()
        {
            stkInfos.IsEnabled = false;
            btnNextPage.IsVisible = false;
            stkInfos.Opacity = 0.2;
            actLoading.IsVisible = true;
            frmSaldoInsuficiente.IsVisible = false;
            stkSummaryData.IsVisible = true;
            grdTransactionsQtd.IsVisible = false;
        }

        /// <summary>
        /// Like DisabledContent but without the spinner and with the button disabled, for when the
        /// fetch has finished without letting the user continue.
        /// </summary>
        private void DisabledContentWhithoutLoading()
        {
            stkInfos.IsEnabled = false;
            btnNextPage.IsVisible = false;
            stkInfos.Opacity = 0.2;
            actLoading.IsVisible = false;
            frmSaldoInsuficiente.IsVisible = false;
            stkSummaryData.IsVisible = true;
            btnNextPage.IsEnabled = false;
            grdTransactionsQtd.IsVisible = false;
        }

        /// <summary>
        /// Shows the insufficient-balance frame and restores full opacity so the balance stays
        /// readable, while the next button stays hidden and disabled.
        /// </summary>
        private void EnabledInsuficienteBalance()
        {
            frmSaldoInsuficiente.IsVisible = true;
            btnNextPage.IsVisible = false;
            stkSummaryData.IsVisible = true;
            frmInfos.IsVisible = false;
            stkInfos.Opacity = 1;
            stkInfos.IsEnabled = true;
            actLoading.IsVisible = false;
            btnNextPage.IsEnabled = false;
            btnNextPage.IsVisible = false;
            grdTransactionsQtd.IsVisible = false;
        }

        /// <summary>
        /// The only state in which the next button is visible and enabled and the count grid can be
        /// tapped.
        /// </summary>
        private void EnableContent()
        {
            stkInfos.IsEnabled = true;
            btnNextPage.IsVisible = true;
            stkInfos.Opacity = 1;
            frmInfos.IsVisible = true;
            actLoading.IsVisible = false;
            frmSaldoInsuficiente.IsVisible = false;
            stkSummaryData.IsVisible = true;
            btnNextPage.IsEnabled = true;
            grdTransactionsQtd.IsVisible = true;
        }

        private void CreateEventTappedByLabel()
        {
            // Every call adds another recognizer, and each constructor calls this once.
            grdTransactionsQtd.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    GoToDetails();
                })
            });
        }

        /// <summary>
        /// Being async void, an exception here cannot reach the caller, so the try/catch turns it
        /// into an alert.
        /// </summary>
        private async void GetBalance()
        {
            try
            {
                DisabledContent();

                var result = await Services.DashboardService.GetBalanceAsync();
                if (!result.Success)
                {
                    DisabledContentWhithoutLoading();
                    NavigationService.GoToErrorPage(result);
                }
                else
                {
                    // Only a balance strictly below the total blocks progress: items of 60 and 50
                    // against a balance of 100 fail, while a balance of 110 passes.
                    if (result.Balance < SelectedItemsToAuthorize.Sum(x => x.Value))
                    {
                        // Runs first so that EnabledInsuficienteBalance then overrides the
                        // properties the two set in common.
                        DisabledContentWhithoutLoading();
                        EnabledInsuficienteBalance();
                        lblBalance.Text = string.Format("{0:C}", result.Balance);
                    }
                    else
                    {
                        EnableContent();
                        lblBalance.Text = string.Format("{0:C}", result.Balance);
                    }
                }
                
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
                // After an exception the content is enabled again, so the page does not stay on
                // the spinner.
                EnableContent();
            }
        }

        public async void Handle_Click_NavigateNextPage(Object sender, EventArgs e)
        {
            await Navigation.PushAsync(new GenerateToken(this.SelectedItemsToAuthorize));
        }

        private async void GoToDetails()
        {
            // Ignores repeated taps while a push is running; the finally block clears the flag
            // even if PushAsync throws.
            if (isInCall)
                return;
            isInCall = true;
            try
            {
                var details = new SelectedTransactions(this.SelectedItemsToAuthorize);
                await Navigation.PushAsync(details);
            }
            finally
            {
                isInCall = false;
            }
        }

        public void OnResume()
        {
            // Fetches the balance again when the app resumes, because it may have changed in the
            // meantime.
            GetBalance();
        }
    }
}
