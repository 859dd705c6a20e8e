/*
 * One item to authorize: a payment type code, a payment id and a total value.
 */
namespace PRIBETRO.App.Models
{
    public class JsonItemToAuthorizationModel
    {
        public int PaymentType { get; set; }

        public long PaymentId { get; set; }

        public decimal TotalValue { get; set; }
    }
}
