/*
 * Response with ItemsToReceive as a plain string rather than a list, plus a total value and row
 * count.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.BillsToReceive.JSON
{
    public class JsonItemToReceive : JsonBase
    {
        public string ItemsToReceive { get; set; }

        public decimal TotalValue { get; set; }

        public int TotalRows { get; set; }
    }
}
