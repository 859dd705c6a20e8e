/*
 * Bill states for bills to receive, implicitly numbered 0 (All) through 4 (Canceled).
 */
namespace PRIBETRO.App.Code
{
    public enum BillsToReceiveType
    {
        All,
        Received,
        ToWin,
        Delayed,
        Canceled,
    }
}
