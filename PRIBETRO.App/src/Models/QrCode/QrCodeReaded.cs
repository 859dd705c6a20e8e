/*
 * QR code read result: transaction hash id, transaction value, and the owner's tax number and
 * name.
 */
namespace PRIBETRO.App.Models.QrCode
{
    public class QrCodeReaded
    {
        public long HashTransactionId { get; set; }
        public decimal TransactionValue { get; set; }
        public string OwnerTaxNumber { get; set; }
        public string OwnerName { get; set; }
    }
}
