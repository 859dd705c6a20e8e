/*
 * Full details of one payment item, as returned inside JsonItemToPayDetails. Besides the common
 * fields (type, value, due date, description and tags), it holds one reference per payment kind:
 * MoneyTransferOut, BoletoOut, DarfOut, InternalTransfer, GpsOut, GareOut and FgtsOut. Nothing
 * here enforces which of them is filled. Authorization, status, creation and cancellation data sit
 * beside a Xamarin.Forms color for display and a receipt URL.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PRIBETRO.App.Models.BillsToPay
{
    public class ItemToPayDetails
    {
        public long Type { get; set; }

        public string TypeDescription { get; set; }

        public decimal Value { get; set; }

        public DateTime DueDate { get; set; }

        public MoneyTransferOutModel MoneyTransferOut { get; set; }

        public BoletoOutModel BoletoOut { get; set; }

        public long PaymentId { get; set; }

        public DarfOutModel DarfOut { get; set; }

        public InternalTransferModel InternalTransfer { get; set; }

        public GpsOutModel GpsOut { get; set; }

        public GareOutModel GareOut { get; set; }

        public FgtsOutModel FgtsOut { get; set; }

        public string Description { get; set; }

        public List<string> Tags { get; set; }

        public bool WasAuthorized { get; set; }

        /// <summary>
        /// Nullable, so an item with no authorization time keeps null instead of DateTime.MinValue;
        /// CreationDate and CancellationDate below follow the same rule.
        /// </summary>
        public DateTime? AuthorizationDate { get; set; }

        public string UserAuthorization { get; set; }

        public NoteStatus Status { get; set; }
        public List<string> StatusReasonList { get; set; }
        public string PaymentAuthentication { get; set; }

        public DateTime? CreationDate { get; set; }

        public DateTime? CancellationDate { get; set; }

        public Xamarin.Forms.Color HelperColor { get; set; }

        public string ReceiptUrl { get; set; }
        public bool IsScheduled { get; set; }
        public bool IsReceipt { get; set; }
    }
}
