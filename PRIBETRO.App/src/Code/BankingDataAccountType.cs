/*
 * Account kinds with fixed codes: Normal is 0 and Savings is 1.
 */
namespace PRIBETRO.App.Code
{
    public enum BankingDataAccountType
    {
        Normal = 0,
        Savings = 1
    }
}
