/*
 * Authorized item with an id, type text, a value, and a creation date kept as a string.
 */
namespace PRIBETRO.App.Models
{
    public class ItemAuthorizedModel
    {
        public long Id { get; set; }

        public string Type { get; set; }

        public decimal Value { get; set; }

        public string CreationDate { get; set; }
    }
}
