/*
 * Outcome of one payment inside JsonGeneratePayment: its type, optional document, entry and note
 * ids, identifier and value. Success and DueDate are strings, not a bool or a DateTime.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonPaymentResults
    {
        public PaymentType PaymentType { get; set; }
        public long? DocumentNumber { get; set; }
        public long? EntryId { get; set; }
        public long? NoteId { get; set; }
        public string Identifier { get; set; }
        public string Success { get; set; }
        public string Message { get; set; }
        public string DueDate { get; set; }
        public decimal Value { get; set; }
    }
}
