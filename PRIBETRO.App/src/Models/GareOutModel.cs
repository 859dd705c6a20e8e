/*
 * Fields for GareOutModel: contributor tax number and name; principal, fine and interest values;
 * payment and due dates; drawee and revenue code; state registration and active debit; and the
 * reference and quote notification numbers. The empty constructor leaves each property at its
 * default.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class GareOutModel
    {
        public String ContributorTaxNumber { get; set; }
        public decimal PrincipalValue { get; set; }
        public String NameContributor { get; set; }
        public DateTime PaymentDate { get; set; }
        public String DraweeName { get; set; }
        public String CodeRevenue { get; set; }
        public String StateRegistration { get; set; }
        public String ActiveDebit { get; set; }
        public string NumberReference { get; set; }
        public string QuoteNumberNotification { get; set; }
        public decimal FineValue { get; set; }
        public decimal InterestValue { get; set; }
        public DateTime DueDate { get; set; }

        public GareOutModel()
        {
        }
    }
}
