/*
 * Response with the initial balance, the current balance, and the entries held as one string.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Extract.Json
{
    public class JsonGetEntry : JsonBase
    {
        public decimal InicialBalance { get; set; }
        public decimal Balance { get; set; }
        public string Entry { get; set; }
    }
}
