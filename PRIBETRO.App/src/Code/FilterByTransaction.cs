/*
 * Transaction filter kinds numbered 0 (MoneyTransferOut) to 6 (FGTS), with Undefined fixed at 99.
 */
namespace PRIBETRO.App.Code
{
    public enum FilterByTransaction
    {
        MoneyTransferOut,
        Boleto,
        DARF,
        InternalTransfer,
        GPS,
        GARE,
        FGTS,
        Undefined=99,
    }
}
