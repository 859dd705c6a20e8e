/*
 * Response with the entry details held as one string plus a list of PaymentImage records.
 */
using System.Collections.Generic;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;

namespace PRIBETRO.App.Models.Extract.Json
{
    public class JsonGetEntryDetails : JsonBase
    {
        public string ExtractItemDetailsModel { get; set; }
        public List<PaymentImage> Images { get; set; }
    }
}
