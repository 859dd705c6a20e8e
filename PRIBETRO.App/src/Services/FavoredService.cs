/*
 * Wraps the server's favored-recipient endpoints: each method builds a JSON request body that
 * carries the logged-in user's CPF and current person group, posts it through RestService.HttpPost
 * and deserializes the reply into a typed result. Save and delete also stamp the client IP and
 * session fields onto the caller's FavoredModel, and they throw if no reply arrives within 30
 * seconds. The remaining methods list favoreds, list banks, look up a favored by document or
 * phone, and check whether a document or phone leads to an account.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank.JSON;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Favored.JSON;
using PRIBETRO.App.Resources;
using Newtonsoft.Json;

namespace PRIBETRO.App.Services
{
    public static class FavoredService
    {
        /// <summary>
        /// Applied only when writing request bodies; every response here is parsed with
        /// Newtonsoft's default settings.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };

        public static async Task<JsonNewFavored> SaveFavoredAsync(FavoredModel favoredModel)
        {
            // Strips the dots the input mask puts in the account number, e.g. "12.345" becomes
            // "12345"; a favored without a bank account (by CPF or phone) keeps its null.
            favoredModel.BankAccount = favoredModel.BankAccount?.Replace(".", ""); //Removendo pontos da conta-corrente que vem da máscara.
            // Stamps IP and session data onto the caller's own object, so these fields stay
            // changed on the model after the call returns.
            favoredModel.UseIpAddress = IPProvider.IP;
            favoredModel.Login = LoginProvider.SocialSecurity;
            favoredModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;

            var json = JsonConvert.SerializeObject(favoredModel, JsonSerializerSettings);

            // The post starts before the timer, and both run at the same time.
            var httpPostTask = RestService.HttpPost("/Favored/SaveFavored", json);
            var delayTask = Task.Delay(30000);

            // Whichever task finishes first wins: if the post answers in 5 s its string is parsed
            // below, and if 30 s pass first the caller gets this exception with two resource
            // messages joined.
            if (await Task.WhenAny(httpPostTask, delayTask) == delayTask)
                throw new OperationCanceledException(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);

            // Awaiting again only reads the result that is already there, or rethrows the post's
            // own exception if it failed.
            return JsonConvert.DeserializeObject<JsonNewFavored>(await httpPostTask);
        }

        public static async Task<JsonBase> DeleteFavoredAsync(FavoredModel favoredModel, string token)
        {
            // The token is set only for deletes; saves send whatever Token the model already
            // holds.
            favoredModel.Token = token;
            favoredModel.UseIpAddress = IPProvider.IP;
            favoredModel.Login = LoginProvider.SocialSecurity;
            favoredModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;

            var json = JsonConvert.SerializeObject(favoredModel, JsonSerializerSettings);

            var httpPostTask = RestService.HttpPost("/Favored/DeleteFavored", json);
            var delayTask = Task.Delay(30000);

            if (await Task.WhenAny(httpPostTask, delayTask) == delayTask)
                throw new OperationCanceledException(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);

            return JsonConvert.DeserializeObject<JsonBase>(await httpPostTask);
        }

        /// <summary>
        /// Index and size are sent unchanged, so the server does the paging and filters by favored
        /// type.
        /// </summary>
        public static async Task<JsonFavored> GetFavoredsAsync(FavoredType favoredType, int index, int size)
        {
            // The anonymous object's property names become the JSON keys, so renaming one changes
            // the request contract.
            var json = JsonConvert.SerializeObject(new { LoginCPF = LoginProvider.SocialSecurity, PersonGroupId = LoginProvider.CurrentPersonGroupId, FavoredType = favoredType, Index = index, Size = size }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/GetFavoreds", json);

            return JsonConvert.DeserializeObject<JsonFavored>(response);
        }

        /// <summary>
        /// Método Chamada Serviço Busca Lista Banco.
        /// </summary>
        public static async Task<JsonBank> GetBankListAsync()
        {
            // The bank list sends the person group under the key ClientParam instead of
            // PersonGroupId.
            var json = JsonConvert.SerializeObject(new { LoginCPF = LoginProvider.SocialSecurity, ClientParam = LoginProvider.CurrentPersonGroupId }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/GetBanksList", json);

            return JsonConvert.DeserializeObject<JsonBank>(response);
        }

        /// <summary>
        /// Busca favorito pelo número de documento.
        /// </summary>
        public static async Task<JsonFavoredModel> GetFavoredByTaxNumberAsync(string taxOnlyNumbers)
        {
            // A fresh FavoredModel is serialized, so every property not set here goes out with its
            // default value, and the type is always Direta.
            var json = JsonConvert.SerializeObject(new FavoredModel
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                TaxNumber = taxOnlyNumbers,
                Type = FavoredType.Direta
            }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/GetFavoredByTaxNumber", json);

            return JsonConvert.DeserializeObject<JsonFavoredModel>(response);
        }

        /// <summary>
        /// Busca o favorito pelo número de telefone.
        /// </summary>
        public static async Task<JsonFavoredModel> GetFavoredByPhoneNumberAsync(string justNumbers)
        {
            var json = JsonConvert.SerializeObject(new FavoredModel
            {
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                PhoneNumber = justNumbers,
                Type = FavoredType.Direta
            }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/GetFavoredByPhoneNumber", json);

            return JsonConvert.DeserializeObject<JsonFavoredModel>(response);
        }

        /// <summary>
        /// Verifica se o documento leva a uma conta.
        /// </summary>
        public static async Task<JsonCheckAccountPerson> CheckAccountPersonAsync(string taxOnlyNumbers)
        {
            // Unlike the lookup by document, this sends the digits under the key TaxOnlyNumbers in
            // an anonymous object.
            var json = JsonConvert.SerializeObject(new { PersonGroupId = LoginProvider.CurrentPersonGroupId, TaxOnlyNumbers = taxOnlyNumbers, Login = LoginProvider.SocialSecurity }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/CheckAccountPerson", json);

            return JsonConvert.DeserializeObject<JsonCheckAccountPerson>(response);
        }

        /// <summary>
        /// Verifica se o número de telefone leva a uma conta.
        /// </summary>
        public static async Task<JsonCheckAccountPerson> CheckAccountPersonPhoneNumberAsync(string justNumbers)
        {
            // Same request shape as the document check, with PhoneNumber in place of
            // TaxOnlyNumbers.
            var json = JsonConvert.SerializeObject(new { PersonGroupId = LoginProvider.CurrentPersonGroupId, PhoneNumber = justNumbers, Login = LoginProvider.SocialSecurity }, JsonSerializerSettings);

            var response = await RestService.HttpPost("/Favored/CheckAccountPersonPhoneNumber", json);

            return JsonConvert.DeserializeObject<JsonCheckAccountPerson>(response);
        }
    }
}
