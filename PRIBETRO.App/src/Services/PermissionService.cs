/*
 * Asks the server whether access to the bank statement portal is allowed. It posts the caller's
 * CheckPermissionModel as given and deserializes the reply into a JsonCheckPermissionResult.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Permission;
using PRIBETRO.App.Models.Permission.Json;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace PRIBETRO.App.Services
{
    public static class PermissionService
    {
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
        };

        #region [ Check Permission View Bank Statement ]

        public static async Task<JsonCheckPermissionResult> CheckPermissionAsync(CheckPermissionModel checkPermission)
        {
            // No login or account fields are added here, unlike the other services, so the caller
            // must fill the model completely.
            string jsonData = JsonConvert.SerializeObject(checkPermission, PermissionService.JsonSerializerSettings);
            string result = await RestService.HttpPost("/Permission/CheckAccessToViewBankStatementPortal", jsonData);
            return JsonConvert.DeserializeObject<JsonCheckPermissionResult>(result);
        }

        #endregion [ Check Permission View Bank Statement ]
    }
}
