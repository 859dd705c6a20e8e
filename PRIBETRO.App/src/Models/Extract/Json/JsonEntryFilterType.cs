/*
 * Response that adds a list of FilterTypeModel entries to JsonBase.
 */
using System.Collections.Generic;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToPay;

namespace PRIBETRO.App.Models.Extract.Json
{
    public class JsonEntryFilterType : JsonBase
    {
        public List<FilterTypeModel> FilterTypes { get; set; }
    }
}
