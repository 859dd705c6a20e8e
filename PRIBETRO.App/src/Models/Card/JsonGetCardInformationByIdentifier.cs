/*
 * Query for card information keyed only by the card identifier.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonGetCardInformationByIdentifier
	{
		public string IdentifierCard { get; set; }
	}
}
