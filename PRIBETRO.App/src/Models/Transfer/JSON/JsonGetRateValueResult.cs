/*
 * JsonBase response that carries a single decimal rate value.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Transfer.JSON
{
    public class JsonGetRateValueResult : JsonBase
    {
        public decimal RateValue { get; set; }
    }
}
