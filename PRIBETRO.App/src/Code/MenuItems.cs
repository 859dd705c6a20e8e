/*
 * Menu entries in declared order, implicitly numbered 0 (Home) through 8 (Logout).
 */
namespace PRIBETRO.App.Code
{
    public enum MenuItems
    {
        Home,
        Extract,
        BillsToReceive,
        BillsToPay,
        Payments,
        Transfer,
        MyMoney,
        Help,
        Logout,
    }
}
