/*
 * Bill states for bills to pay, implicitly numbered 0 (All) through 4 (Canceled).
 */
namespace PRIBETRO.App.Code
{
    public enum BillsToPayType
    {
        All,
        Payed,
        ToWin,
        Delayed,
        Canceled,
    }
}
