/*
 * PIN change states with fixed codes: PendingChange 0, Approved 1 and Reproved 2.
 */
namespace PRIBETRO.App.Code
{
    public enum PinCardStatus
    {
        PendingChange = 0,
        Approved = 1,
        Reproved = 2
    }
}
