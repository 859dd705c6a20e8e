// Stand-in for the bank's REST API: the state of favoreds (payees) and of QR code transfers.
using System.Globalization;

namespace PRIBETRO.Stubs.Api
{
    /// <summary>
    /// A payee of a person group. Type is the app's FavoredType (0 an account holder of this bank, 1 an
    /// account at a bank, 2 a phone contact), AccountType its BankingDataAccountType (0 current, 1 savings).
    /// </summary>
    public class Favored
    {
        public long FavoredId { get; set; }
        public long PersonGroupId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string BankCode { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public int AccountType { get; set; }
        public string Ownership { get; set; }
    }

    /// <summary>
    /// Money offered by QR code: HashCode is what the code shows; the value leaves the owner's account when
    /// another group receives it.
    /// </summary>
    public class HashTransaction
    {
        public long Id { get; set; }
        public long PersonGroupId { get; set; }
        public long AccountId { get; set; }
        public decimal Value { get; set; }
        public string HashCode { get; set; }
        public DateTime CreationDate { get; set; }
        public long? ReceivedByPersonGroupId { get; set; }
    }

    public partial class Store
    {
        public const int FavoredDirect = 0;
        public const int FavoredBank = 1;
        public const int FavoredPhone = 2;

        public List<Favored> Favoreds { get; set; }
        public List<HashTransaction> HashTransactions { get; set; }

        /// <summary>
        /// Transfers to another bank asked for after this time (or on a weekend) are made the next business day.
        /// </summary>
        public TimeSpan TransferCutOff { get; set; } = new TimeSpan(17, 0, 0);

        /// <summary>
        /// Fee of a transfer to another bank; transfers between accounts of this bank are free.
        /// </summary>
        public decimal OtherBankTransferFee { get; set; } = 8.50m;

        public static readonly CultureInfo PtBr = new CultureInfo("pt-BR");

        /// <summary>
        /// The code of this bank (the bank of its own accounts).
        /// </summary>
        public string OwnBankCode => Accounts.First().Bank;

        public Favored FavoredOf(PersonGroup group, long favoredId)
        {
            return Favoreds.FirstOrDefault(f => f.FavoredId == favoredId && f.PersonGroupId == group.Id)
                ?? throw new ApiError("Favorecido não encontrado.");
        }

        /// <summary>
        /// The next business day from date (the date itself if it is one).
        /// </summary>
        public static DateTime BusinessDay(DateTime date)
        {
            var day = date.Date;
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                day = day.AddDays(1);
            return day;
        }

        /// <summary>
        /// 13 digits: 55, area code and a mobile number starting with 9.
        /// </summary>
        public static bool IsMobile(string phone) => phone.Length == 13 && phone.StartsWith("55") && phone[4] == '9';
    }
}
