/*
 * Query criteria for the bills-to-pay list: a tax-number string, an optional authorization flag, a
 * date range, type codes, tags, and paging through Index and PageSize.
 */
using PRIBETRO.App.Code;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToPay
{
    public class ItemsToPayFilter
    {
        public string SocialSecurity { get; set; }
        /// <summary>
        /// Nullable, which leaves room for a third state, null, besides true and false.
        /// </summary>
        public bool? WasAuthorized { get; set; }
        public DateTime ToDate { get; set; }
        public DateTime FromDate { get; set; }
        public int DateType { get; set; }
        public int PaymentType { get; set; }
        public int Index { get; set; }
        public int PageSize { get; set; }
        public int TimelineType { get; set; }
        public List<string> Tags { get; set; }
        public bool HasData { get; set; }
        public int IndexEspecifcData { get; set; }
        public BillsToPayType BillsToPayType { get; set; }
        public int typeDateFilter { get; set; }
    }
}
