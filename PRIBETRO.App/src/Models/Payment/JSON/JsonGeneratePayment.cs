/*
 * JsonBase response that lists JsonPaymentResults entries for generated payments.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonGeneratePayment : JsonBase
    {
        public List<JsonPaymentResults> Payments { get; set; }
    }
}
