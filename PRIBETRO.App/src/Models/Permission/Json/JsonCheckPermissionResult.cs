/*
 * JsonBase response with one flag for bank statement portal access.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Permission.Json
{
    public class JsonCheckPermissionResult : JsonBase
    {
        public bool HasAccessToViewBankStatementPortal { get; set; }
    }
}
