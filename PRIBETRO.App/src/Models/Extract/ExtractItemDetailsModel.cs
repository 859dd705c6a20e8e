/*
 * Details of one statement entry: id, description, principal value, optional payment date, tags,
 * status, phone, operation type, two image strings and a receipt file name.
 */
using PRIBETRO.App.Code;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Extract
{
    public class ExtractItemDetailsModel
    {
        public long EntryId { get; set; }

        public string Description { get; set; }

        public decimal PrincipalValue { get; set; }

        /// <summary>
        /// Nullable, so an entry with no payment date keeps null.
        /// </summary>
        public DateTime? PaymentDate { get; set; }

        public List<String> Tags { get; set; }

        public NoteStatus Status { get; set; }

        public string PhoneFavored { get; set; }

        public OperationType OperationType { get; set; }

        public string Image1 { get; set; }

        public string Image2 { get; set; }

        public string ReceiptFileName { get; set; }
    }
}
