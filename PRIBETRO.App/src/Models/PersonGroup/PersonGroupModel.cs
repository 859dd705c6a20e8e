/*
 * Person group record that combines account identity, business unit and wallet ids, bank account
 * fields, and the fields of the linked user, including the password and its confirmation.
 * PersonGroupId is nullable, while the business unit and wallet ids are plain longs that default
 * to zero. UserModel and LoginModel hold lists of these records.
 */
namespace PRIBETRO.App.Models.PersonGroup
{
    public class PersonGroupModel
    {
        public long? PersonGroupId { get; set; }
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public long BusinessUnitId { get; set; }
        public string LoginUser { get; set; }
        public string Password { get; set; }
        public string PasswordConfirm { get; set; }
        public string CellphoneUser { get; set; }
        public string MailUser { get; set; }
        public bool IsCompany { get; set; }
        public bool IsLocked { get; set; }
        public string NameUser { get; set; }
        public bool HasAccessToCNABIO { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public long PrimaryBusinessUnitId { get; set; }
        public long WalletId { get; set; }
        public bool ParameterBusinessUnitValidCreateAccountByTaxNumber { get; set; }
    }
}
