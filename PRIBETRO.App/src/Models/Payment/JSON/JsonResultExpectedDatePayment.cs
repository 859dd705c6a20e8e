/*
 * JsonBase response that carries the expected payment date as a DateTime.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonResultExpectedDatePayment : JsonBase
    {
        public DateTime ExpectedDatePayment { get; set; }
    }
}
