/*
 * Payment attachment image held as Base64 text, with its type, owning note id, position number and
 * a changed flag.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment
{
    public class ImageModel
    {
        public long PaymentImageId { get; set; }
        public string Base64 { get; set; }
        public ImageType ImageType { get; set; }
        public long NoteId { get; set; }
        public int NumberImage { get; set; }
        public bool WasChanged { get; set; }
    }
}
