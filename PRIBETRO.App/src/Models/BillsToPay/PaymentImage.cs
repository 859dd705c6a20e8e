/*
 * One payment image: its Base64 content, an image type code and ids.
 */
namespace PRIBETRO.App.Models.BillsToPay
{
    public class PaymentImage
    {
        public string Base64 { get; set; }
        public long ImageType { get; set; }
        public long NoteId { get; set; }
        public long PaymentImageId { get; set; }
    }
}
