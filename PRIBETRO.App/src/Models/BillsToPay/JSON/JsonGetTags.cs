/*
 * Response that adds a list of TagModel records to JsonBase.
 */
using PRIBETRO.App.Code;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.BillsToPay.JSON
{
    public class JsonGetTags : JsonBase
    {
        public List<TagModel> Tags { get; set; }
    }
}
