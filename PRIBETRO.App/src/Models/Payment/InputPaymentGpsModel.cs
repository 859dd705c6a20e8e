/*
 * Input for one GPS payment: contributor, principal, fine-and-interest, other and rate values,
 * payment code, jurisdiction date, dates, tags, token and source bank account. Images and Tags
 * have no default and stay null until assigned. JurisdictionDate is kept as text, while
 * PaymentDate and DueDate are DateTime values.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class InputPaymentGpsModel
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string TaxNumber { get; set; }
        public string ContributorTaxNumber { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineInterestValue { get; set; }
        public decimal OtherValues { get; set; }
        public decimal RateValue { get; set; }
        public DateTime PaymentDate { get; set; }
        public DateTime DueDate { get; set; }
        public List<string> Tags { get; set; }
        public string Description { get; set; }
        public string Identifier { get; set; }
        public string PaymentCode { get; set; }
        public string JurisdictionDate { get; set; }
        public string Token { get; set; }
        public string UseIpAddress { get; set; }
        public bool GenerateAuthorization { get; set; }
        public List<ImageModel> Images { get; set; }
        public string FromBank { get; set; }
        public string FromBankBranch { get; set; }
        public string FromBankAccount { get; set; }
        public string FromBankAccountDigit { get; set; }
    }
}
