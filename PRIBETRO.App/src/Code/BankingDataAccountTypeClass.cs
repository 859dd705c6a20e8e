/*
 * Builds a fresh dictionary that maps each BankingDataAccountType value, Normal and Savings, to
 * its localized AppMsg label, with object keys.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class BankingDataAccountTypeClass
    {
        public static Dictionary<object, object> GetBankingDataAccountType()
        {
            return new Dictionary<object, object>
            {
                { BankingDataAccountType.Normal, Resources.AppMsg.APP0057 },
                { BankingDataAccountType.Savings, Resources.AppMsg.APP0185 }
            };
        }
    }
}
