/*
 * List of ItemToPayModel items that also carries the group's date and its formatted text.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToPay
{
    public class ItemToPayGroupModel : List<ItemToPayModel>
    {
        public DateTime Date { get; set; }

        public string DateFormatted { get; set; }
    }
}
