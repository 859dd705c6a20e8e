/*
 * Adds no members, so this response has exactly the shape of JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonResultSavePaymentImage : JsonBase
    {
    }
}
