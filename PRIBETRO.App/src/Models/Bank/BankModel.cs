/*
 * Plain bank record with a code, a name and a display text.
 */
namespace PRIBETRO.App.Models.Bank
{
    public class BankModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
