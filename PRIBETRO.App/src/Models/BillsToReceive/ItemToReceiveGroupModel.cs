/*
 * List of ItemToReceiveModel items that also carries the group's date and its formatted text.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToReceive
{
    public class ItemToReceiveGroupModel : List<ItemToReceiveModel>
    {
        public DateTime Date { get; set; }

        public string DateFormatted { get; set; }
    }
}
