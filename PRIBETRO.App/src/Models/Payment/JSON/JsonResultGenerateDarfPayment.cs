/*
 * JsonBase response that returns the note id of a generated DARF payment.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonResultGenerateDarfPayment : JsonBase
    {
        public long NoteId { get; set; }
    }
}
