/*
 * Request body to bind an unnamed card: the calling login and person group, the card identifier,
 * usage type, and nested holder, contact and owner blocks.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonBindUnnamedCard
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public JsonCardHolder CardHolder { get; set; }
        public JsonCardHolderContact CardHolderContact { get; set; }
        public string IdentifierCard { get; set; }
        public JsonCardOwner CardOwner { get; set; }
        public UsageType UsageType { get; set; }
    }
}
