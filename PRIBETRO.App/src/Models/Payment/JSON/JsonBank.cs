/*
 * JsonBase response that wraps a single BankModel.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonBank : JsonBase
    {
        public BankModel Bank { get; set; }
    }
}
