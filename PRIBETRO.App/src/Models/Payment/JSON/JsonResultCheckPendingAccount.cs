/*
 * Pending-account result with the transfer value and phone as text, plus the ids of pending
 * internal transfers.
 */
namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonResultCheckPendingAccount
    {
        public string TransferValue { get; set; }
        public string PhoneNumber { get; set; }
        public long[] PendingInternalTransferIds { get; set; }
    }
}
