/*
 * Row of the bills-to-receive list, with value, name, id, image type, date, status and display
 * color.
 */
using PRIBETRO.App.Code;
using System;
using Xamarin.Forms;

namespace PRIBETRO.App.Models.BillsToReceive
{
    public class ItemToReceiveModel
    {
        public decimal Value { get; set; }

        public string ItemName { get; set; }

        public long ItemId { get; set; }

        public long ImageType { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Typed with the DateType enum, unlike the int DateType used in the filters.
        /// </summary>
        public DateType DateType { get; set; }

        public NoteStatus Status { get; set; }

        public string StatusDescription { get; set; }

        public Color StatusColor { get; set; }
    }
}
