/*
 * Sends authorization requests to the server: getting a token, looking up a bank by code, and
 * authorizing a set of payment items with a token. Each method builds a JSON body from the
 * signed-in user's LoginProvider values plus its own arguments. It posts that body through
 * RestService.HttpPost and deserializes the reply. The token and transaction calls wait at most 30
 * seconds before throwing OperationCanceledException.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Authorization;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Models.Payment.JSON;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIBETRO.App.Services
{
    public static class AuthorizationService
    {
        /// <summary>
        /// DateTimeZoneHandling.Local makes Newtonsoft.Json convert DateTime values to local time
        /// when serializing or deserializing with these settings. Every call in this class shares
        /// these settings.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
        };

        #region [ Generate Token ]

        public async static Task<JsonBase> GenerateTokenAsync()
        {
            string jsonData = JsonConvert.SerializeObject(new { Login = LoginProvider.SocialSecurity, PersonGroupId = LoginProvider.CurrentPersonGroupId }, JsonSerializerSettings);
            Task<string> request = RestService.HttpPost("/Authorization/GenerateToken", jsonData);

            // Races the request against a 30000 ms (30 second) delay. WhenAny does not rethrow the
            // request's own failure, so an error surfaces only at the await further down.
            await Task.WhenAny(request, Task.Delay(30000));
            // IsCompleted is also true for a faulted or canceled request, so only an unfinished
            // request reaches this branch. The message joins two resource strings.
            if (request.IsCompleted == false)
            {
                throw new OperationCanceledException(PRIBETRO.App.Resources.AppMsg.AppAlertHttpRequestError + PRIBETRO.App.Resources.AppMsg.APP0284);
            }

            // Awaiting the already finished task yields its reply string or rethrows its
            // exception.
            return JsonConvert.DeserializeObject<JsonBase>(await request);
        }
        #endregion [ Generate Token ]
        #region [ Get Bank ]

        public async static Task<JsonBank> GetBankAsync(string bankCode)
        {
            string jsonData = JsonConvert.SerializeObject(new { Login = LoginProvider.SocialSecurity, PersonGroupId = LoginProvider.CurrentPersonGroupId, BankCode = bankCode }, JsonSerializerSettings);
            // No time limit is applied here, so the call waits as long as HttpPost does.
            string result = await RestService.HttpPost("/Authorization/GetBank", jsonData);
            return JsonConvert.DeserializeObject<JsonBank>(result);
        }
        #endregion [ Get Bank ]
        

        #region [ Authorize Transaction ]

        /// <summary>
        /// Builds an AuthorizeTransactionModel from the login state, the IP held by IPProvider and
        /// the given token, and adds one entry per item to pay. It then posts the model under the
        /// same 30-second limit as GenerateTokenAsync. An empty list sends zero items.
        /// </summary>
        public async static Task<JsonBase> AuthorizeTransactionAsync(List<ItemToPayModel> itemsToPayModel, string token)
        {
            var authorizeTransactionModel= new AuthorizeTransactionModel();
            authorizeTransactionModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;
            authorizeTransactionModel.Login = LoginProvider.SocialSecurity;
            authorizeTransactionModel.UseIpAddress = IPProvider.IP;
            authorizeTransactionModel.Token = token;

            var jsonItemToAuthorizationModel = new List<JsonItemToAuthorizationModel>();
            foreach (ItemToPayModel item in itemsToPayModel)
            {
                // Each item maps to its PaymentId, its Type converted to int, and its Value sent
                // as TotalValue. ItemsToAuthorize must already be a non-null list on a freshly
                // created model.
                authorizeTransactionModel.ItemsToAuthorize.Add(new JsonItemToAuthorizationModel()
                {
                    PaymentId = item.PaymentId,
                    PaymentType = (int)item.Type,
                    TotalValue = item.Value
                });
            }

            string jsonData = JsonConvert.SerializeObject(authorizeTransactionModel, JsonSerializerSettings);
            Task<string> request = RestService.HttpPost("/Authorization/AuthorizeTransaction", jsonData);

            await Task.WhenAny(request, Task.Delay(30000));
            if (request.IsCompleted == false)
            {
                throw new OperationCanceledException(PRIBETRO.App.Resources.AppMsg.AppAlertHttpRequestError + PRIBETRO.App.Resources.AppMsg.APP0284);
            }

            return JsonConvert.DeserializeObject<JsonBase>(await request);
        }

        #endregion [ Authorize Transaction ]
    }
}
