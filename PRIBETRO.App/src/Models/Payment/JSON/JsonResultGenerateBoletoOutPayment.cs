/*
 * JsonBase response that returns the note id of a generated boleto payment.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonResultGenerateBoletoOutPayment : JsonBase
    {
        public long NoteId { get; set; }
    }
}
