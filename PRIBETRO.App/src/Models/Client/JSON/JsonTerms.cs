/*
 * Response payload that extends JsonBase with one Terms record.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Client.JSON
{
    public class JsonTerms : JsonBase
    {
        public Terms TermsOfService { get; set; }
    }
}
