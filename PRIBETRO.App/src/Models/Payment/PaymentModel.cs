/*
 * Internal request shape that groups the caller's tax number, person group, token and IP address
 * with five lists of payment inputs, one for each kind. The lists hold the same element types as
 * PaymentItemsModel but are named after per-kind generate payloads. The constructor starts every
 * list empty, so a kind with no payments is an empty list, not null.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    internal class PaymentModel
    {
        public string TaxNumber { get; set; }
        public long PersonGroupId { get; set; }
        public string Token { get; set; }
        public string UseIpAddress { get; set; }

        public List<InputPaymentBoletoModel> JsonGenerateBoletoOutPayment { get; set; }
        public List<InputPaymentDarfModel> JsonGenerateDarfPayment { get; set; }
        public List<InputPaymentGareModel> JsonGenerateGarePayment { get; set; }
        public List<InputPaymentFgtsModel> JsonGenerateFgtsPayment { get; set; }
        public List<InputPaymentGpsModel> JsonGenerateGpsPayment { get; set; }

        public PaymentModel()
        {
            this.JsonGenerateBoletoOutPayment = new List<InputPaymentBoletoModel>();
            this.JsonGenerateDarfPayment = new List<InputPaymentDarfModel>();
            this.JsonGenerateGarePayment = new List<InputPaymentGareModel>();
            this.JsonGenerateFgtsPayment = new List<InputPaymentFgtsModel>();
            this.JsonGenerateGpsPayment = new List<InputPaymentGpsModel>();
        }
    }
}
