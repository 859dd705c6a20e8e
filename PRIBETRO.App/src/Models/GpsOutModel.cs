/*
 * Fields for GpsOutModel: contributor tax number and name, principal, fine-interest and other
 * values, payment code, a jurisdiction date held as text, payment date and drawee.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class GpsOutModel
    {
        public string ContributorTaxNumber { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineInterestValue { get; set; }
        public decimal OtherValues { get; set; }
        public String PaymentCode { get; set; }
        public String JurisdictionDate { get; set; }
        public String NameContributor { get; set; }
        public DateTime PaymentDate { get; set; }
        public String DraweeName { get; set; }

        public GpsOutModel()
        {
        }
    }
}
