/*
 * Phone and mail contact block nested in JsonBindUnnamedCard.
 */
namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonCardHolderContact
    {
        public string Phone { get; set; }
        public string Mail { get; set; }
    }
}
