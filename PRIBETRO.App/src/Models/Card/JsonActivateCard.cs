/*
 * Request body carrying only the identifier of the card to activate.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonActivateCard
	{
		public string IdentifierCard { get; set; }
	}
}
