/*
 * One named value in the OperationProducts list of pending details.
 */
namespace PRIBETRO.App.Models.BillsToReceive
{
    public class SubItemToReceivePendingDetailsModel
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}
