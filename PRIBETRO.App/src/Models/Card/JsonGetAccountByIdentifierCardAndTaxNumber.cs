/*
 * Query pairing a tax number with a card identifier to find an account.
 */
namespace PRIBETRO.App.Models.Card
{
	public class JsonGetAccountByIdentifierCardAndTaxNumber
	{
		public string TaxNumber { get; set; }
		public string IdentifierCard { get; set; }
	}
}
