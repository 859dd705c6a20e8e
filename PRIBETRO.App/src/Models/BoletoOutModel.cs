/*
 * Payment fields for BoletoOutModel: drawee, beneficiary and payer names and tax numbers; title,
 * discount and extra values; the bar code; and the due and payment dates. The empty constructor
 * leaves every property at its default.
 */
using System;
namespace PRIBETRO.App.Models
{
    public class BoletoOutModel
    {
        public String DraweeName { get; set; }
        public decimal TitleValue { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal ExtraValue { get; set; }
        public DateTime DueDate { get; set; }
        public String BarCode { get; set; }
        public DateTime PaymentDate { get; set; }
        public String BeneficiaryTaxNumber { get; set; }
        public String BeneficiaryName { get; set; }
        public String PayerTaxNumber { get; set; }
        public String PayerName { get; set; }

        public BoletoOutModel()
        {

        }
    }
}
