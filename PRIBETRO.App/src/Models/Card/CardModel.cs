/*
 * Identifies a card by IdentifierCard and records its business unit, current status and subtype.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Card
{
	public class CardModel
	{
		public string IdentifierCard { get; set; }
		public BusinessUnit.BusinessUnit BusinessUnit { get; set; }
		public CardStatus Status { get; set; }
		public CardSubType SubType { get; set; }

	}
}
