/*
 * Pairs a card with its PIN block, PIN status and an active flag.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Helpers;

namespace PRIBETRO.App.Models.Card
{
	public class PinCardModel
	{
		public CardModel Card { get; set; }
		public string PinBlock { get; set; }
		public PinCardStatus Status { get; set; }
		public bool IsActive { get; set; }
	}
}
