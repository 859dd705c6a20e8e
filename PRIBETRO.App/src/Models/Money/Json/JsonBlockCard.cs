/*
 * Request body to block a card, given by login, person group, card identifier and PIN, with a
 * reason code.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonBlockCard
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string IdentifierCard { get; set; }
        public string Pin { get; set; }
        public CardActionReasonCode ReasonCode { get; set; }
    }
}
