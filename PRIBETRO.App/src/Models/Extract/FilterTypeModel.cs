/*
 * Filter type with a numeric code and a description, as listed by JsonEntryFilterType.
 */
namespace PRIBETRO.App.Models.Extract
{
    public class FilterTypeModel
    {
        public long Code { get; set; }

        public string Description { get; set; }
    }
}
