/*
 * Response that adds a single BankModel record to JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Bank.JSON
{
    public class JsonBankModel : JsonBase
    {
        public BankModel Bank { get; set; }
    }
}
