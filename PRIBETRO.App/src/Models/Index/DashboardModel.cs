/*
 * Dashboard summary: the balance, plus the count and total value of items to pay and to receive.
 */
namespace PRIBETRO.App.Models.Index
{
    public class DashboardModel
    {
        public decimal Balance { get; set; }

        public int TransactionQuantityToPay { get; set; }

        public decimal TransactionTotalValueToPay { get; set; }

        public int TransactionQuantityToReceive { get; set; }

        public decimal TransactionTotalValueToReceive { get; set; }
    }
}
