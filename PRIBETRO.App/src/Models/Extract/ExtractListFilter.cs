/*
 * Criteria for the statement list: a date range, a filter type, bank account fields, and flags
 * such as SendApi and HasData.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.Extract
{
    public class ExtractListFilter
    {
        public DateTime InicialDate { get; set; }
        public DateTime FinalDate { get; set; }
        public TypeFilterTypeExtract TypeFilter { get; set; }
        public bool SendApi { get; set; }
        public bool HasData { get; set; }
        public int IndexEspecifcData { get; set; }
        public int typeDateFilter { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }

        /// <summary>
        /// Sets TypeFilter to Unknown; every other property keeps its default, so dates hold
        /// DateTime.MinValue and strings are null.
        /// </summary>
        public ExtractListFilter()
        {
            TypeFilter = TypeFilterTypeExtract.Unknown;
        }
    }
}
