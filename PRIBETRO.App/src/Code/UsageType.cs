/*
 * Usage kinds with fixed codes: Balance is 0 and Overbalance is 1.
 */
namespace PRIBETRO.App.Code
{
    public enum UsageType
    {
        Balance = 0,
        Overbalance = 1
    }
}
