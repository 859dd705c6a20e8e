/*
 * Posts a card-and-tax-number account lookup to the REST backend as JSON and parses the reply into
 * a JsonBase. Requests are serialized with the settings below, and the reply is deserialized with
 * default settings.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace PRIBETRO.App.Services
{
    public static class AccountService
    {
        /// <summary>
        /// Unspecified handling writes DateTime values without time-zone conversion or offset.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

        public static async Task<JsonBase> GetAccountByIdentifierCardAndTaxNumber(JsonGetAccountByIdentifierCardAndTaxNumber data)
        {
            string json = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string apiResult = await RestService.HttpPost("/Accounts/GetAccountByIdentifierCardAndTaxNumber", json, "1", false);
            JsonBase result = JsonConvert.DeserializeObject<JsonBase>(apiResult);

            return result;
        }
    }
}
