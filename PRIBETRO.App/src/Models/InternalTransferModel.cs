/*
 * Internal transfer data: sender and receiver tax numbers and names, a rate value and a numeric
 * status.
 */
namespace PRIBETRO.App.Models
{
    public class InternalTransferModel
    {
        public string FromPersonTaxNumber { get; set; }
        public string ToPersonTaxNumber { get; set; }
        public string FromPersonName { get; set; }
        public string ToPersonName { get; set; }
        public decimal RateValue { get; set; }
        public long Status { get; set; }
    }
}
