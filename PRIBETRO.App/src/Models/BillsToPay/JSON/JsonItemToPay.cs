/*
 * Response with one page of ItemToPayModel rows plus a total value and a total row count.
 */
using System.Collections.Generic;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.BillsToPay.JSON
{
    public class JsonItemToPay : JsonBase
    {
        public List<ItemToPayModel> ItemsToPay { get; set; }
        public decimal TotalValue { get; set; }
        public int TotalRows { get; set; }
    }
}
