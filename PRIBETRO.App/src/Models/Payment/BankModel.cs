/*
 * Bank entry made of a code and a display name.
 */
namespace PRIBETRO.App.Models.Payment
{
    public class BankModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
