/*
 * Pending internal transfer entry: the owner, a numeric verification code, an identifier, a phone
 * number, the transfer value and an integer status.
 */
namespace PRIBETRO.App.Models.Transfer.JSON
{
    public class jsonPendingInternalTransfer
    {
        public long OwnerPersonId { get; set; }
        public long VerificationCode { get; set; }
        public string Identifier { get; set; }
        public string PhoneNumber { get; set; }
        public decimal TransferValue { get; set; }
        public int Status { get; set; }
    }
}
