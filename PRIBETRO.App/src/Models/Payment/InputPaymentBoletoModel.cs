/*
 * Input for one boleto payment: barcode, amounts, dates, beneficiary and payer, bank details,
 * tags, token and attached images. The constructor creates an empty Images list, so callers can
 * add images without a null check. Tags gets no such default and stays null until it is set.
 * Instances are collected in PaymentItemsModel.Boletos and
 * PaymentModel.JsonGenerateBoletoOutPayment.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class InputPaymentBoletoModel
    {
        public string TaxNumber { get; set; }
        public long PersonGroupId { get; set; }
        public string Barcode { get; set; }
        public string Identifier { get; set; }
        public string UseIpAddress { get; set; }
        public decimal AmountToBePaid { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal ExtraValue { get; set; }
        public DateTime PaymentDate { get; set; }
        public DateTime DueDate { get; set; }
        public List<string> Tags { get; set; }
        public string Token { get; set; }
        public string BeneficiaryTaxNumber { get; set; }
        public string BeneficiaryName { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public bool GenerateAuthorization { get; set; }
        public List<ImageModel> Images { get; set; }

        public InputPaymentBoletoModel()
        {
            this.Images = new List<ImageModel>();
        }
    }
}
