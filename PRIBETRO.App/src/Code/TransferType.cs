/*
 * Transfer kinds, implicitly numbered 0 (Regular), 1 (Offline) and 2 (DoesntHaveAccountYet).
 */
namespace PRIBETRO.App.Code
{
    public enum TransferType
    {
        Regular,
        Offline,
        DoesntHaveAccountYet,
    }
}
