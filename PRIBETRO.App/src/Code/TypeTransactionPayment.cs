/*
 * Payment transaction kinds, implicitly numbered 0 (MoneyTransferOut) through 6 (FgtsOut).
 */
namespace PRIBETRO.App.Code
{
    public enum TypeTransactionPayment
    {
        MoneyTransferOut,
        BoletoOut,
        DarfOut,
        InternalTransfer,
        GpsOut,
        GareOut,
        FgtsOut
    }
}
