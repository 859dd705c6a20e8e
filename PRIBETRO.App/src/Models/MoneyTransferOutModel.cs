/*
 * Outgoing money transfer data: principal value, drawee name and tax number, bank name, branch,
 * account and digit, status, payment date and rate value.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class MoneyTransferOutModel
    {
        public decimal PrincipalValue { get; set; }
        public String DraweeName { get; set; }
        public String BankName { get; set; }
        public String DraweeTaxNumber { get; set; }
        public String BankBranch { get; set; }
        public String BankAccount { get; set; }
        public String BankAccountDigit { get; set; }
        public long Status { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal RateValue { get; set; }
    }
}
