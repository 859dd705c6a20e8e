/*
 * Query whose card identifier is fixed at construction and cannot be changed from outside
 * afterwards.
 */
namespace PRIBETRO.App.Models.Card
{
    public class JsonGetPinCardActive
    {
        public string IdentifierCard { get; private set; }

        public JsonGetPinCardActive(string identifierCard)
        {
            IdentifierCard = identifierCard;
        }
    }
}
