namespace PRIBETRO.App.Models.Money.Json
{
    /// <summary>
    /// Owner of a card being bound, with the contact data sent along.
    /// </summary>
    public class JsonCardOwner
    {
        public string OwnerTaxNumber { get; set; }
        public string FullName { get; set; }
        public string Mail { get; set; }
        public string Phone { get; set; }
    }
}
