/*
 * Maps each BillsToReceiveType value to its localized AppMsg label, with object keys. Every call
 * builds a new dictionary, so a caller may change its copy without affecting other callers.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class BillsToReceiveTypeClass
    {
        public static Dictionary<object, object> GetBillsToReceiveType()
        {
            return new Dictionary<object, object>
            {
                { BillsToReceiveType.All, Resources.AppMsg.APP0144 },
                { BillsToReceiveType.Received, Resources.AppMsg.APP0208 },
                { BillsToReceiveType.ToWin, Resources.AppMsg.APP0283 },
                { BillsToReceiveType.Delayed, Resources.AppMsg.APP0210 },
                { BillsToReceiveType.Canceled, Resources.AppMsg.APP0178 }
            };
        }
    }
}
