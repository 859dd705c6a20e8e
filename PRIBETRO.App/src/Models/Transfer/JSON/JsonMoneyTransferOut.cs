/*
 * JsonBase response from an outgoing transfer, with a note id and a numeric token.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Transfer.JSON
{
    public class JsonMoneyTransferOut : JsonBase
    {
        public long NoteId { get; set; }
        public long Token { get; set; }
    }
}
