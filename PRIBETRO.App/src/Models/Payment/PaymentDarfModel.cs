/*
 * DARF payment data without the person group, token, IP address, images or bank fields of
 * InputPaymentDarfModel. ContributorIdentification and CalculationPeriod are strings here, where
 * the input model has ContributorTaxNumber and a DateTime period. Moving data between the two
 * models therefore needs at least a date conversion.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class PaymentDarfModel
    {
        public string Login { get; set; }
        public int DarfType { get; set; }
        public string ContributorIdentification { get; set; }
        public string CalculationPeriod { get; set; }
        public string RevenueCode { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal InterestValue { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal GrossRevenueValue { get; set; }
        public decimal GrossRevenuePercentage { get; set; }
        public List<string> Tags { get; set; }
        public string Identifier { get; set; }
        public string Description { get; set; }
    }
}
