/*
 * Fetches the dashboard summary and the account balance for the signed-in user. Both methods post
 * the same body to different Dashboard endpoints: login, person group, and the bank, branch,
 * account and digit held by LoginProvider. Each deserializes the reply into its own result type.
 * Unlike the authorization calls, neither applies its own time limit.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Index.JSON;
using PRIBETRO.App.Models.Payment.JSON;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace PRIBETRO.App.Services
{
    public static class DashboardService
    {
        /// <summary>
        /// Local time-zone handling converts DateTime values in the replies to local time on
        /// deserialization.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
        };

        #region [ Get Dashboard Summary ]
        public async static Task<JsonGetDashboardSummary> GetDashboardSummaryAsync()
        {
            string jsonData = JsonConvert.SerializeObject(new
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit,
            }, JsonSerializerSettings);

            // The reply string goes straight to the deserializer, with no check here for an empty
            // or malformed reply.
            string result =  await RestService.HttpPost("/Dashboard/GetDashboardSummary", jsonData);
            return JsonConvert.DeserializeObject<JsonGetDashboardSummary>(result);
        }
        #endregion [ Get Dashboard Summary ]

        #region [ Get Balance ]

        public async static Task<JsonGetBalance> GetBalanceAsync()
        {
            string jsonData = JsonConvert.SerializeObject(new
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId =LoginProvider.CurrentPersonGroupId,
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit
            }, JsonSerializerSettings);

            // Same request body as the summary call; only the endpoint and result type differ.
            string result = await RestService.HttpPost("/Dashboard/GetBalance", jsonData);
            return JsonConvert.DeserializeObject<JsonGetBalance>(result);
        }

        #endregion [ Get Balance ]
    }
}
