/*
 * Response that adds a list of BankModel records to JsonBase.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Bank.JSON
{
    public class JsonBank : JsonBase
    {
        public List<BankModel> Banks { get; set; }
    }
}
