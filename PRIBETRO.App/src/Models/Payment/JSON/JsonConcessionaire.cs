/*
 * JsonBase response that describes a concessionaire by code, name and module.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonConcessionaire : JsonBase
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Module { get; set; }
    }
}
