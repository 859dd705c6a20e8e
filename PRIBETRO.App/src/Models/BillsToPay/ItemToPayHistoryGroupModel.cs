/*
 * Holds a single creation-date title string and no items.
 */
namespace PRIBETRO.App.Models.BillsToPay
{
    public class ItemToPayHistoryGroupModel
    {
        public string CreationDateTitle { get; set; }
    }
}
