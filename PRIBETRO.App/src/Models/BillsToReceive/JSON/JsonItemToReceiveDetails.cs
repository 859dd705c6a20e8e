/*
 * Response that wraps one ItemToReceivePendingDetailsModel on top of JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.BillsToReceive.JSON
{
    public class JsonItemToReceiveDetails : JsonBase
    {
        public ItemToReceivePendingDetailsModel ReceiveDetail { get; set; }
    }
}
