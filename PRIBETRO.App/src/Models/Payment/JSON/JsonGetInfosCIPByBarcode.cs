/*
 * JsonBase response with the data looked up for a boleto barcode: the parties, dates, digitable
 * line and value fields. Almost every member is nullable, so a field missing from the reply stays
 * null rather than becoming zero or a default date. Only PaymentWasMade is a plain bool, and it
 * reads false when absent. There are two sets of limits, MaxPaymentValue/MinPaymentValue and
 * MaxValue/MinValue.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonGetInfosCIPByBarcode : JsonBase
    {
        public string Drawer { get; set; }
        public string TaxNumberBeneficiary { get; set; }
        public string TaxNumberDrawee { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? DateDueRegistration { get; set; }
        public string BeneficiaryName { get; set; }
        public string DraweeName { get; set; }

        public decimal? DiscountValue { get; set; }

        public decimal? InterestValue { get; set; }

        public decimal? MaxPaymentValue { get; set; }
        public decimal? MinPaymentValue { get; set; }

        public decimal? FineValue { get; set; }

        public decimal? NominalValue { get; set; }

        public decimal? UpdatedValue { get; set; }

        public decimal? TotalRebateValue { get; set; }

        public decimal? TotalAddedValue { get; set; }

        public DateTime? SettlementDate { get; set; }
        public DateTime? DueDate { get; set; }
        public bool? NextSettlement { get; set; }
        public string DigitableLine { get; set; }

        public decimal? Value { get; set; }
        public decimal? MaxValue { get; set; }
        public decimal? MinValue { get; set; }
        public bool PaymentWasMade { get; set; }
    }
}
