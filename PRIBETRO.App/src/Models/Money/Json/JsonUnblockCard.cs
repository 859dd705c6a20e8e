/*
 * Unblock-card payload with card, login, person group and PIN, plus a Success flag.
 */
namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonUnblockCard
    {
        public string IdentifierCard { get; set; }
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string Pin { get; set; }
        public bool Success { get; set; }
    }
}
