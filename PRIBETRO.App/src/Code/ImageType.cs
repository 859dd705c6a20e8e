/*
 * Image kinds for payments and transfers, implicitly numbered 0 (BankTitle) through 7 (Gps).
 */
namespace PRIBETRO.App.Code
{
    public enum ImageType
    {
        BankTitle,
        ConcessionaireTitle,
        Darf,
        Transfer,
        InternalTransfer,
        Gare,
        Fgts,
        Gps,
    }
}
