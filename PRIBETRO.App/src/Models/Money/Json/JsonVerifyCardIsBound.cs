/*
 * Carries only the identifier of the card whose binding is queried.
 */
namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonVerifyCardIsBound
    {
        public string IdentifierCard { get; set; }
    }
}
