/*
 * Response wrapping one FavoredModel together with a HasFavored flag.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Favored.JSON
{
    public class JsonFavoredModel : JsonBase
    {
        public FavoredModel Favored { get; set; }

        public bool HasFavored { get; set; }
    }
}
