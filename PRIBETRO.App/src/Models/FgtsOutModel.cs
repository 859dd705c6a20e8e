/*
 * Fields for FgtsOutModel: contributor tax number and name, bar code, digitable line, principal
 * value, payment date, drawee, revenue code, an identifier, and a social connectivity code and
 * digit. The empty constructor leaves each property at its default.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class FgtsOutModel
    {
        public string ContributorTaxNumber { get; set; }
        public string BarCode { get; set; }
        public string DigitableLine { get; set; }
        public decimal PrincipalValue { get; set; }
        public string NameContributor { get; set; }
        public DateTime PaymentDate { get; set; }
        public string DraweeName { get; set; }
        public string CodeRevenue { get; set; }
        public string FgtsIdentifier { get; set; }
        public long SocialConnectivityCode { get; set; }
        public int SocialConnectivityDigit { get; set; }

        public FgtsOutModel()
        {
        }
    }
}
