/*
 * Summary row for a payment: name, type, value, date, tags, and a status text with a Xamarin.Forms
 * color. It holds one reference property for each of the five payment input models. ShowGridTags
 * and HideGridTags are separate properties, and nothing here derives one from the other.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PRIBETRO.App.Models.Payment
{
    public class ResumePaymentsModel
    {
        public string Name { get; set; }
        public long Type { get; set; }
        public decimal Value { get; set; }
        public DateTime Date { get; set; }
        public List<string> Tags { get; set; }
        public string StatusText { get; set; }
        public Color StatusColor { get; set; }
        public InputPaymentBoletoModel boleto { get; set; }
        public InputPaymentDarfModel darf { get; set; }
        public InputPaymentGareModel gare { get; set; }
        public InputPaymentFgtsModel fgts { get; set; }
        public InputPaymentGpsModel gps { get; set; }
        public bool ShowGridTags { get; set; }
        public bool HideGridTags { get; set; }
    }
}
