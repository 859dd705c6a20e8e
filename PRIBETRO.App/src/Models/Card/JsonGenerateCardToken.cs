/*
 * Request to generate a card token, with contact details and the default user id.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonGenerateCardToken
	{
		public string IdentifierCard { get; set; }
		public bool SendToken { get; set; }
		public string CellPhone { get; set; }
		public string Mail { get; set; }
		public long DefaultUserId { get; set; }
	}
}
