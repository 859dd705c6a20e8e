/*
 * Response payload that extends JsonBase with a list of client models and a total row count.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Client.JSON
{
    public class JsonClient : JsonBase
    {
        public List<ClientModel> Clients { get; set; }
        public int TotalRows { get; set; }
    }
}
