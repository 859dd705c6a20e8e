/*
 * JsonBase response that carries a single decimal balance.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonGetBalance : JsonBase
    {
        public decimal Balance { get; set; }
    }
}
