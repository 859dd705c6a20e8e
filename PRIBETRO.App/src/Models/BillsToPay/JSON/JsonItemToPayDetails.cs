/*
 * Response that wraps one ItemToPayDetails record on top of JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.BillsToPay.JSON
{
    public class JsonItemToPayDetails : JsonBase
    {
        public ItemToPayDetails ItemToPayDetails { get; set; }
    }
}
