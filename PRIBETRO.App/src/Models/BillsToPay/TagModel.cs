/*
 * Holds one tag as a string, as listed by JsonGetTags.
 */
namespace PRIBETRO.App.Models.BillsToPay
{
    public class TagModel
    {
        public string Tag { get; set; }
    }
}
