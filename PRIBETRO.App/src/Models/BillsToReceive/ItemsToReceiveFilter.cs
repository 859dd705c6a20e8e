/*
 * Query criteria for the bills-to-receive list: a tax-number string, a date range, a date type, a
 * payer, paging through Index and PageSize, and a BillsToReceiveType.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.BillsToReceive
{
    public class ItemsToReceiveFilter
    {
        public string SocialSecurity { get; set; }
        /// <summary>
        /// If left unset, both dates hold DateTime.MinValue.
        /// </summary>
        public DateTime ToDate { get; set; }
        public DateTime FromDate { get; set; }
        public int DateType { get; set; }
        public string Payer { get; set; }
        public int Index { get; set; }
        public int PageSize { get; set; }
        public bool HasData { get; set; }
        public int IndexEspecifcData { get; set; }
        public BillsToReceiveType BillsToReceiveType { get; set; }
        public int typeDateFilter { get; set; }
    }
}
