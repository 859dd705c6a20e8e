/*
 * Response that adds a list of PaymentImage records to JsonBase.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToPay.JSON
{
    public class JsonGetPaymentImage:JsonBase
    {
        public List<PaymentImage> Images { get; set; }
    }
}
