/*
 * Outgoing payment kinds numbered 0 (MoneyTransferOut) to 7 (DarjOut), with Undefined fixed at 99.
 */
namespace PRIBETRO.App.Code
{
    public enum PaymentType
    {
        MoneyTransferOut,
        BoletoOut,
        DarfOut,
        InternalTransfer,
        GPS,
        GARE,
        FGTS,
        DarjOut,
        Undefined=99
    }
}
