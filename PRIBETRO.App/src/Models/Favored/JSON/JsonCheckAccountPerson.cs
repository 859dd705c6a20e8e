/*
 * Response telling whether a valid account exists, with the holder's name.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Favored.JSON
{
    public class JsonCheckAccountPerson : JsonBase
    {
        public bool ExistsAccountValid { get; set; }

        public string Name { get; set; }
    }
}
