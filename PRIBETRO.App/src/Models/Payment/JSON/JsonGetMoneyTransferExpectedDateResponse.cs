/*
 * JsonBase response that gives the expected transfer date as text, not as a DateTime.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonGetMoneyTransferExpectedDateResponse : JsonBase
    {
        public string ExpectedDate { get; set; }
    }
}
