/*
 * Fetches data about bills to receive from the backend. Each method serializes an anonymous
 * request object that combines its arguments with the logged-in user's identity, group and bank
 * account from LoginProvider. It posts that JSON through RestService.HttpPost and deserializes the
 * returned string into a model. Both requests share one serializer settings instance, while
 * responses are read with the default settings.
 */
using System.Net.Http;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.BillsToReceive;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PRIBETRO.App.Services
{
    public static class ReceivementService
    {
        public static async Task<JsonItemToReceiveDetails> GetReceiveDetailAsync(long itemId)
        {
            // The same social security value is sent under two keys, personSecuritySocial and
            // securitySocial.
            var json = JsonConvert.SerializeObject(new
              {
                  itemId = itemId,
                  personSecuritySocial = LoginProvider.SocialSecurity,
                  securitySocial = LoginProvider.SocialSecurity,
                  selectedGroup = LoginProvider.CurrentPersonGroupId,
                  bank = LoginProvider.Bank,
                  bankBranch = LoginProvider.BankBranch,
                  bankAccount = LoginProvider.BankAccount,
                  bankAccountDigit = LoginProvider.BankAccountDigit
              }, JsonSerializerSettings);
            var result = await RestService.HttpPost("/Receivement/GetReceiveDetail", json, "1", false);
            return JsonConvert.DeserializeObject<JsonItemToReceiveDetails>(result);
        }

        public static async Task<JsonItemToReceive> GetItemsToReceiveAsync(ItemsToReceiveFilter itemsToReceiveFilter, bool defaultFilter, int size, int index)
        {
            // The paging position is read from the filter's Index, while the page size comes from
            // the size argument.
            var json = JsonConvert.SerializeObject(new
              {
                  personSecuritySocial = LoginProvider.SocialSecurity, 
                  selectedGroup = LoginProvider.CurrentPersonGroupId, 
                  fromDate = itemsToReceiveFilter.FromDate, 
                  toDate = itemsToReceiveFilter.ToDate, 
                  dateType = itemsToReceiveFilter.DateType, 
                  payer = itemsToReceiveFilter.Payer, 
                  billsToReceiveType = itemsToReceiveFilter.BillsToReceiveType,
                  index = itemsToReceiveFilter.Index, 
                  size = size,
                  bank = LoginProvider.Bank,
                  bankBranch = LoginProvider.BankBranch,
                  bankAccount = LoginProvider.BankAccount,
                  bankAccountDigit = LoginProvider.BankAccountDigit
              }, JsonSerializerSettings);
            var result = await RestService.HttpPost("/Receivement/GetReceiveItems", json, "1", false);
            return JsonConvert.DeserializeObject<JsonItemToReceive>(result);
        }

        /// <summary>
        /// Static field initializers run when the class is first used, so these settings exist
        /// before either method serializes a request.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Unspecified
        };
    }
}
