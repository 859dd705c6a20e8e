/*
 * Response that adds a receipt file, held as a string, to JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Extract.Json
{
    public class JsonResultGetReceiptFile : JsonBase
    {
        public string ReceiptFile { get; set; }
    }
}
