/*
 * Business unit record with an optional id, a name, a wallet and a link to another business unit.
 */
namespace PRIBETRO.App.Models.BusinessUnit
{
    public class BusinessUnit
    {
        public long? Id { get; set; }
        public string Name { get; set; }
        public BusinessUnit PrimaryBusinessUnit { get; set; }
        public Wallet Wallet { get; set; }
    }
}
