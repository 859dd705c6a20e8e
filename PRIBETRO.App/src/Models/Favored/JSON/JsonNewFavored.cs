/*
 * Response with an optional new favored id and a token.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Favored.JSON
{
    public class JsonNewFavored : JsonBase
    {
        public long? FavoredId { get; set; }

        public string Token { get; set; }
    }
}
