namespace PRIBETRO.App.Models.Client
{
    /// <summary>
    /// A person group as the client list shows it: name, masked tax number and its bank account.
    /// </summary>
    public class ClientModel
    {
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public long PersonGroupId { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
    }
}
