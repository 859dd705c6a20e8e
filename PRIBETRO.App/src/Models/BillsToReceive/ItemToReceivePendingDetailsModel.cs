/*
 * Details of one pending receivable: total value, operation type, customer name, status, and a
 * list of named sub-values in OperationProducts.
 */
using PRIBETRO.App.Code;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToReceive
{
    public class ItemToReceivePendingDetailsModel
    {
        public decimal TotalValue { get; set; }

        public long OperationType { get; set; }

        public string OperationTypeDescription { get; set; }

        /// <summary>
        /// Each date here is nullable, so a step not yet reached stays null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? DueDate { get; set; }

        public DateTime? TransferDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        public DateTime? CreationDate { get; set; }

        public string CustomerName { get; set; }

        public List<SubItemToReceivePendingDetailsModel> OperationProducts { get; set; }

        public NoteStatus Status { get; set; }

        public string StatusDescription { get; set; }
    }
}
