/*
 * Response that wraps one PaymentImage record on top of JsonBase.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;

namespace PRIBETRO.App.Models.Extract.Json
{
    public class JsonReturnGetSpecificImage : JsonBase
    {
        public PaymentImage Image { get; set; }
    }
}
