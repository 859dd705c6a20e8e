/*
 * Pairs a card identifier with a verification code to be checked.
 */
namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonValidateCardToken
    {
        public string IdentifierCard { get; set; }
        public string VerificationCode { get; set; }
    }
}
