/*
 * Builds option maps for filter pickers, each keyed by AppMsg text and valued with a boxed int
 * code. Every call creates a new Dictionary<object, object>, so a caller may change its copy
 * without affecting others. Because the displayed text itself is the key, Add throws
 * ArgumentException if two keys in one method are equal.
 */
using PRIBETRO.App.Resources;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Filters
{
    public static class FilterSelectPicker
    {
        public static Dictionary<object, object> GetFilterByDateItems()
        {
            var FilterByDataPageItems = new Dictionary<object, object>();

            FilterByDataPageItems.Add(AppMsg.APP0142, 2);
            FilterByDataPageItems.Add(AppMsg.APP0143, 0);
            FilterByDataPageItems.Add(AppMsg.APP0062, 1);

            return FilterByDataPageItems;
        }

        public static Dictionary<object, object> GetFilterByTransactionItems()
        {
            var FilterByTransactionItems = new Dictionary<object, object>();

            // 99 sits apart from the run 0 to 6 used by the other entries in this map.
            FilterByTransactionItems.Add(AppMsg.APP0144, 99);
            // APP0055 and APP0233 label entries both here and in GetFilterByFilterTypeExtract,
            // with codes 0 and 3 here but 5 and 9 there.
            FilterByTransactionItems.Add(AppMsg.APP0055, 0);
            FilterByTransactionItems.Add(AppMsg.APP0145, 2);
            FilterByTransactionItems.Add(AppMsg.APP0146, 1);
            FilterByTransactionItems.Add(AppMsg.APP0233, 3);
            FilterByTransactionItems.Add(AppMsg.APP0331, 4);
            FilterByTransactionItems.Add(AppMsg.APP0329, 5);
            FilterByTransactionItems.Add(AppMsg.APP0330, 6);

            return FilterByTransactionItems;
        }

        public static Dictionary<object, object> GetFilterByFilterTypeExtract()
        {
            var FilterByCategoryPageItems = new Dictionary<object, object>();

            // Codes 0 to 12 plus 99 are added out of numeric order, so the code value, not the
            // position, identifies a choice.
            FilterByCategoryPageItems.Add(AppMsg.APP0147, 99);
            FilterByCategoryPageItems.Add(AppMsg.APP0148, 0);
            FilterByCategoryPageItems.Add(AppMsg.APP0149, 1);
            FilterByCategoryPageItems.Add(AppMsg.APP0150, 2);
            FilterByCategoryPageItems.Add(AppMsg.APP0151, 3);

            FilterByCategoryPageItems.Add(AppMsg.APP0152, 7);
            FilterByCategoryPageItems.Add(AppMsg.APP0153, 8);
            FilterByCategoryPageItems.Add(AppMsg.APP0154, 4);

            FilterByCategoryPageItems.Add(AppMsg.APP0348, 10);
            FilterByCategoryPageItems.Add(AppMsg.APP0349, 11);
            FilterByCategoryPageItems.Add(AppMsg.APP0350, 12);

            FilterByCategoryPageItems.Add(AppMsg.APP0055, 5);
            FilterByCategoryPageItems.Add(AppMsg.APP0233, 9);
            FilterByCategoryPageItems.Add(AppMsg.APP0155, 6);

            return FilterByCategoryPageItems;
        }
    }
}
