/*
 * Response with a list of FavoredModel records and a total row count.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Favored.JSON
{
    public class JsonFavored : JsonBase
    {
        public List<FavoredModel> Favoreds { get; set; }

        public int TotalRows { get; set; }
    }
}
