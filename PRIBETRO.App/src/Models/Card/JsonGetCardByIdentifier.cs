/*
 * Query that looks up a card by its identifier alone.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonGetCardByIdentifier
	{
		public string IdentifierCard { get; set; }
	}
}
