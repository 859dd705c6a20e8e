/*
 * Details of one card: its CardModel, last PAN digits and limit, plus due, expiration, unlock and
 * last block dates, each nullable so any of them may be absent.
 */
using System;
using Xamarin.Forms;
using PRIBETRO.App.Components;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Card
{
    public class CardInformation
    {
		public CardModel Card { get; set; }
		public string PanLastDigits { get; set; }
		public decimal LimitValue { get; set; }
		public DateTime? DueMonthlyDate { get; set; }
		public DateTime? ExpirationDate { get; set; }
		public DateTime? UnlockedDate { get; set; }
		public DateTime? LastBlockedDate { get; set; }
    }
}
