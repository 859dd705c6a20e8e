/*
 * Filter choices for the extract, numbered 0 (Rates) through 12 (FgtsOut) in declared order.
 * Unknown is set apart at 99 and does not follow that sequence.
 */
namespace PRIBETRO.App.Code
{
    public enum TypeFilterTypeExtract
    {
        Rates,
        ManualEntry,
        BoletoIn,
        BoletoOut,
        DarfOut,
        MoneyTransferOut,
        Others,
        AllCredit,
        AllDebit,
        InternalTransfer,
        GpsOut,
        GareOut,
        FgtsOut,
        Unknown = 99
    }
}
