/*
 * Collects payments by kind, with one list each for boletos, DARFs, GAREs, FGTS and GPS. The
 * constructor creates all five lists empty, so code can add to or count any of them without a null
 * check.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    public class PaymentItemsModel
    {
        public List<InputPaymentBoletoModel> Boletos { get; set; }
        public List<InputPaymentDarfModel> Darfs { get; set; }
        public List<InputPaymentGareModel> Gares { get; set; }
        public List<InputPaymentFgtsModel> Fgts { get; set; }
        public List<InputPaymentGpsModel> Gps { get; set; }

        public PaymentItemsModel()
        {
            this.Boletos = new List<InputPaymentBoletoModel>();
            this.Darfs = new List<InputPaymentDarfModel>();
            this.Gares = new List<InputPaymentGareModel>();
            this.Fgts = new List<InputPaymentFgtsModel>();
            this.Gps = new List<InputPaymentGpsModel>();
        }
    }
}
