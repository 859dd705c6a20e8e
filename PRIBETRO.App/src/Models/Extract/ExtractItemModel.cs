/*
 * One statement entry as listed: ids, description, type codes, date and value, bank data, payment
 * data, images, tags and display flags.
 */
using PRIBETRO.App.Code;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Extract
{
    public class ExtractItemModel
    {
        public long InternalIdentifier { get; set; }
        public long EntryId { get; set; }

        public string Description { get; set; }

        public long Subtype { get; set; }

        public DateTime EntryDate { get; set; }

        public decimal EntryValue { get; set; }

        public long Type { get; set; }

        public long FilterType { get; set; }

        public string Details { get; set; }

        public string Name { get; set; }

        public string Bank { get; set; }

        public long PaymentId { get; set; }

        public PaymentType PaymentType { get; set; }

        public string BankBranch { get; set; }

        public string BankAccount { get; set; }

        public string BankAccountDigit { get; set; }

        public decimal PrincipalValue { get; set; }

        public string Image1 { get; set; }

        public string Image2 { get; set; }

        /// <summary>
        /// Nullable while EntryDate is not, so an entry may lack a payment date but always has an
        /// entry date.
        /// </summary>
        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Read-only inverse of HideDetails, so the two never disagree; only HideDetails can be
        /// set.
        /// </summary>
        public bool ShowDetails
        {
            get { return !HideDetails; }
        }

        public bool HideDetails { get; set; }

        public List<String> Tags { get; set; }

        /// <summary>
        /// Unlike ShowDetails, showTags and hideTags are separate settable flags; with no
        /// constructor here, both start false.
        /// </summary>
        public bool showTags { get; set; }

        public bool hideTags { get; set; }
    }
}
