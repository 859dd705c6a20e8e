/*
 * Maps each BillsToPayType value, from All to Canceled, to its localized AppMsg label in a newly
 * built dictionary. All, Delayed and Canceled share their texts with BillsToReceiveTypeClass.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class BillsToPayTypeClass
    {
        public static Dictionary<object, object> GetBillsToPayType()
        {
            return new Dictionary<object, object>
            {
                { BillsToPayType.All, Resources.AppMsg.APP0144 },
                { BillsToPayType.Payed, Resources.AppMsg.APP0177 },
                { BillsToPayType.ToWin, Resources.AppMsg.APP0209 },
                { BillsToPayType.Delayed, Resources.AppMsg.APP0210 },
                { BillsToPayType.Canceled, Resources.AppMsg.APP0178 }
            };
        }
    }
}
