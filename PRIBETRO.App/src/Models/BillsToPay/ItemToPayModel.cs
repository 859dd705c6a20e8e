/*
 * Row of the bills-to-pay list as deserialized into JsonItemToPay. It carries id, name, value,
 * date, tags and status, plus display state such as color, check-button image and selection.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PRIBETRO.App.Models.BillsToPay
{
    public class ItemToPayModel
    {
        public long ItemId { get; set; }

        public string ItemName { get; set; }

        public long Type { get; set; }

        public bool RowSelected { get; set; }

        public decimal Value { get; set; }

        public DateTime Date { get; set; }

        public int DateType { get; set; }

        public List<string> Tags { get; set; }

        public bool showTags { get; set; }

        public bool hideTags { get; set; }

        public long PaymentId { get; set; }

        public NoteStatus Status { get; set; }

        public TimelineType TimelineType { get; set; }

        public string StatusDescription { get; set; }

        public Color StatusColor { get; set; }

        public string BtnCheckImage { get; set; }

        public bool BtnCheckEnabled { get; set; }

        public bool WasAuthorized { get; set; }

        /// <summary>
        /// New rows start with an empty tag list, showTags true and hideTags false; the two flags
        /// are separate properties, so changing one never updates the other.
        /// </summary>
        public ItemToPayModel()
        {
            Tags = new List<string>();
            showTags = true;
            hideTags = false;

        }
    }
}
