/*
 * Fields for DarfOutModel: drawee and contributor names, revenue code, company inscription type
 * and number, calculation period and reference number. It also holds the principal, fine and
 * interest values, the due and payment dates, and the accumulated gross recipe value and
 * percentage. The empty constructor leaves each property at its default.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class DarfOutModel
    {
        public String DraweeName { get; set; }
        public String CodeRevenue { get; set; }
        public String TypeCompanyInscription { get; set; }
        public String NumberCompanyInscription { get; set; }
        public DateTime PeriodCalculation { get; set; }
        public String NumberReference { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal ValueInterestCharges { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime PaymentDate { get; set; }
        public String NameContributor { get; set; }
        public decimal ValueRecipeGrossAccumulated { get; set; }
        public decimal PercentageRecipeGrossAccumulated { get; set; }

        public DarfOutModel()
        {
        }
    }
}
