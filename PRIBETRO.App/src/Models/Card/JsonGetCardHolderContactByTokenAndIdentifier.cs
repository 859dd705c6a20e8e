/*
 * Query for a holder's contact, sending the card identifier with a token.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonGetCardHolderContactByTokenAndIdentifier
	{
		public string IdentifierCard { get; set; }
		public string Token { get; set; }
	}
}
