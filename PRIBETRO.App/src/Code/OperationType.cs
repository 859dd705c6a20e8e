/*
 * Operation kinds with fixed integer codes, from PurchaseBoleto at 0 to ChargeAccount at 22. Codes
 * 14 and 15 are unassigned, so the values are not contiguous and must be matched by number rather
 * than by position.
 */
namespace PRIBETRO.App.Code
{
    public enum OperationType
    {
        PurchaseBoleto = 0,
        PurchaseCard = 1,
        PaymentBoleto = 2,
        AccountDischarge = 3,
        MoneyTransferIn = 4,
        PaymentDarf = 5,
        InternalTransfer = 6,
        AccountDischargeOtherBanks = 7,
        PaymentGARE = 8,
        PaymentGPS = 9,
        PaymentTribute = 10,
        PaymentFGTS = 11,
        PaymentDARJ = 12,
        TransferBySMS = 13,
        DischargePrepaidCard = 16,
        RechargePrepaidCard = 17,
        CreatePrepaidCardTax = 18,
        FuturePosting = 19,
        TransferOverhang = 20,
        LinkPrepaidCard = 21,
        ChargeAccount = 22
    }
}
