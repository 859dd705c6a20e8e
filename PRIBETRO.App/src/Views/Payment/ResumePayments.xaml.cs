/*
 * Lists every queued payment with its amount and the overall total, then sends the queue on
 * confirm. The constructor builds one row per item from the five per-kind lists. On confirm,
 * IsNecessaryToken matches the kinds actually queued against the per-kind token flags of the
 * automatic-authorization check. If any kind needs a token, the queue moves on to GenerateToken.
 * Otherwise PaymentService sends it here with an empty token, and the result list page follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment
{
    /// <summary>
    /// Summary of the queued payments before they are sent. A token is asked for when a queued kind
    /// needs one (GenerateToken, then AuthorizeTransactions sends them); otherwise they are sent here.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumePayments : ContentPage
    {
        PaymentItemsModel paymentItems;
        JsonCheckAutomaticAuthorization checkAutomaticAuthorization;
        /// <summary>
        /// Set while a confirm is running, so repeated taps return at once. It is cleared after
        /// both the success and the failure path.
        /// </summary>
        bool isInCall;

        public ResumePayments(PaymentItemsModel paymentItems, JsonCheckAutomaticAuthorization checkAutomaticAuthorization)
        {
            InitializeComponent();
            this.paymentItems = paymentItems;
            this.checkAutomaticAuthorization = checkAutomaticAuthorization;

            var rows = new List<ResumePaymentsModel>();
            rows.AddRange(paymentItems.Boletos.Select(b => Row(AppMsg.APP0146, PaymentType.BoletoOut, b.AmountToBePaid, b.PaymentDate)));
            // DARF and GARE rows show principal plus fine plus interest, so 100 + 2 + 1.50 shows
            // 103.50. FGTS shows its principal alone, and GPS adds other values and the combined
            // fine/interest value.
            rows.AddRange(paymentItems.Darfs.Select(d => Row(AppMsg.APP0145, PaymentType.DarfOut, d.PrincipalValue + d.FineValue + d.InterestValue, d.PaymentDate)));
            rows.AddRange(paymentItems.Gares.Select(g => Row(AppMsg.APP0329, PaymentType.GARE, g.PrincipalValue + g.FineValue + g.InterestValue, g.PaymentDate)));
            rows.AddRange(paymentItems.Fgts.Select(f => Row(AppMsg.APP0330, PaymentType.FGTS, f.PrincipalValue, f.PaymentDate)));
            rows.AddRange(paymentItems.Gps.Select(g => Row(AppMsg.APP0331, PaymentType.GPS, g.PrincipalValue + g.OtherValues + g.FineInterestValue, g.PaymentDate)));

            listViewPayment.ItemsSource = rows;
            // Sums the row values already computed, so the total always equals the listed amounts.
            // The format "C" uses the current culture's currency.
            lblTotalValue.Text = rows.Sum(r => r.Value).ToString("C");
        }

        static ResumePaymentsModel Row(string name, PaymentType type, decimal value, DateTime date)
        {
            return new ResumePaymentsModel { Name = name, Type = (long)type, Value = value, Date = date };
        }

        /// <summary>
        /// A kind counts only when it has queued items and its flag is set. For example, with only
        /// boletos queued and only the DARF flag set, the result is false.
        /// </summary>
        bool IsNecessaryToken()
        {
            return (paymentItems.Boletos.Count > 0 && checkAutomaticAuthorization.IsNecessaryTokenBoletoOut)
                || (paymentItems.Darfs.Count > 0 && checkAutomaticAuthorization.IsNecessaryTokenDarfOut)
                || (paymentItems.Gares.Count > 0 && checkAutomaticAuthorization.IsNecessaryTokenGareOut)
                || (paymentItems.Fgts.Count > 0 && checkAutomaticAuthorization.IsNecessaryTokenFgtsOut)
                || (paymentItems.Gps.Count > 0 && checkAutomaticAuthorization.IsNecessaryTokenGpsOut);
        }

        async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            if (isInCall)
                return;

            isInCall = true;
            try
            {
                if (IsNecessaryToken())
                {
                    // The GenerateAuthorization marks Finalization set (authorise or finish) are kept.
                    await Navigation.PushAsync(new Authorizations.GenerateToken(paymentItems, true));
                }
                else
                {
                    absLoading.IsVisible = true;
                    var result = await PaymentService.GeneratePaymentsAsync(paymentItems, string.Empty);
                    absLoading.IsVisible = false;

                    // On failure the page stays open, so the user can retry after the alert.
                    if (result.Success)
                        await Navigation.PushAsync(new PaymentResultList(result, true));
                    else
                        await DisplayAlert(AppMsg.APP_AlertTitleError, result.Message, AppMsg.APP_AlertActionTextOkay);
                }
            }
            catch (Exception ex)
            {
                // The send may have thrown while the loading overlay was still showing, so it is
                // hidden here.
                absLoading.IsVisible = false;
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
            isInCall = false;
        }
    }
}
