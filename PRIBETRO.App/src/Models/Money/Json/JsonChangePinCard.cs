namespace PRIBETRO.App.Models.Money.Json
{
    /// <summary>
    /// Request to create or change a card PIN; the PINs travel Base64-encoded.
    /// </summary>
    public class JsonChangePinCard
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string IdentifierCard { get; set; }
        public string CurrentPin { get; set; }
        public string Pin { get; set; }
        public string PinCheck { get; set; }
    }
}
