/*
 * Input for one DARF payment: contributor, calculation period, revenue code, principal, fine and
 * interest values, gross revenue figures, dates, tags, token and source bank account. It has no
 * constructor, so Images and Tags stay null until assigned. It shares most fields with
 * PaymentDarfModel. It holds CalculationPeriod as a DateTime where PaymentDarfModel holds a
 * string, so copying between the two needs a conversion.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class InputPaymentDarfModel
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string ContributorTaxNumber { get; set; }
        public int DarfType { get; set; }
        public string UseIpAddress { get; set; }
        public DateTime CalculationPeriod { get; set; }
        public string RevenueCode { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal InterestValue { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal GrossRevenueValue { get; set; }
        public decimal GrossRevenuePercentage { get; set; }
        public string Token { get; set; }
        public List<string> Tags { get; set; }
        public string Identifier { get; set; }
        public long Type { get; set; }
        public bool GenerateAuthorization { get; set; }
        public List<ImageModel> Images { get; set; }
        public string Description { get; set; }
        public string FromBank { get; set; }
        public string FromBankBranch { get; set; }
        public string FromBankAccount { get; set; }
        public string FromBankAccountDigit { get; set; }
    }
}
