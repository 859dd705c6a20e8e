/*
 * Favored record listed by JsonFavored and wrapped by JsonFavoredModel. It holds the owner's
 * login, group, optional id, token and IP, then the name, tax number, account type, bank data and
 * phone. Three read-only properties build display text from the stored fields.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Favored
{
    public class FavoredModel
    {
        public string Login { get; set; }

        public long PersonGroupId { get; set; }

        public long? FavoredId { get; set; }

        public BankingDataAccountType AccountType { get; set; }

        public string UseIpAddress { get; set; }

        public string Token { get; set; }

        public string Name { get; set; }

        public string Ownership { get; set; }

        public string TaxNumber { get; set; }

        public string BankCode { get; set; }

        public string BankBranch { get; set; }

        public string BankAccount { get; set; }

        public string BankAccountDigit { get; set; }

        public string BankName { get; set; }

        public FavoredType Type { get; set; }

        public string GetNameDocument
        {
            get
            {
                // Joins name and tax number; string concatenation turns null parts into empty
                // text, so an empty record gives " - ".
                return Name + " - " + TaxNumber;
            }
        }

        public string GetAccountInfo
        {
            get
            {
                // With BankCode 001, branch 1234, account 56789 and digit 0, this returns "001,
                // 1234, 56789-0".
                return BankCode + ", " + BankBranch + ", " + BankAccount + "-" + BankAccountDigit;
            }
        }

        public string GetFullBankAccount
        {
            get
            {
                return BankAccount + "-" + BankAccountDigit;
            }
        }
        public string PhoneNumber { get; set; }
    }
}
