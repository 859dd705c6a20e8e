/*
 * Response that adds an expected date to JsonBase.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.Transfer
{
    public class JsonResultExpectedDate: JsonBase
    {
        public DateTime ExpectedDate { get; set; }
    }
}
