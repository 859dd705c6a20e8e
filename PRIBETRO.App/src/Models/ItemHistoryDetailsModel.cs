/*
 * History detail of one item; its dates and calculation period are held as preformatted strings,
 * while the type comes both as text and as an int.
 */
namespace PRIBETRO.App.Models
{
    public class ItemHistoryDetailsModel
    {
        public long Id { get; set; }

        public string Type { get; set; }
        public int TypeInt { get; set; }

        public string DueDate { get; set; }

        public string PaymentDate { get; set; }

        public string AuthorizationDate { get; set; }

        public string CalculationPeriod { get; set; }

        public decimal Value { get; set; }
    }
}
