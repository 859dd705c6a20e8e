#region

using System.Threading.Tasks;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Client.JSON;
using PRIBETRO.App.Models.User;
using PRIBETRO.App.Models.User.Json;
using Newtonsoft.Json;

#endregion

namespace PRIBETRO.App.Services
{
    /// <summary>
    /// Service do usuário
    /// </summary>
    public static class UserService
    {
        /// <summary>
        /// Código do aplicativo
        /// </summary>
        public static string CODE_APP = "0";

        /// <summary>
        /// White Label
        /// </summary>
        public static string WHITELABEL_KEY = "38";

        /// <summary>
        /// Shared by every call so all request bodies serialize DateTime values with the same zone
        /// handling; Utc converts them to UTC before writing, so a local time is not sent with its
        /// offset.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings =
            new JsonSerializerSettings() {DateTimeZoneHandling = DateTimeZoneHandling.Utc};

        /// <summary>
        /// Valida se o login está autorizado no webservice
        /// </summary>
        /// <returns></returns>
        public static async Task<JsonBase> ValidateLoginAsync()
        {
            // The body is the JSON form of an empty string, so the server receives two quote
            // characters rather than an empty body; the login being checked is identified by
            // whatever the shared HttpPost adds, not by this payload.
            var json = await RestService.HttpPost("/User/ValidateLogin", JsonConvert.SerializeObject(string.Empty, JsonSerializerSettings), "1", false);
            // DeserializeObject returns null when the response text is JSON null, so callers must
            // handle a null result as well as an error payload.
            return JsonConvert.DeserializeObject<JsonBase>(json);
        }

        /// <summary>
        /// Troca de senha no primeiro acesso
        /// </summary>
        /// <param name="model">Model com os dados da troca de senha</param>
        /// <returns></returns>
        public static async Task<JsonBase> ChangePasswordAsync(FirstAccessModel model)
        {
            var json = await RestService.HttpPost("/User/ChangePassword", JsonConvert.SerializeObject(model, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(json);
        }

        /// <summary>
        /// Valida as credenciais do usuário
        /// </summary>
        /// <param name="model">Model de login contendo os dados do usuário</param>
        /// <returns>Retorno de sucesso ou erro</returns>
        public static async Task<JsonResultLogin> LoginAsync(LoginModel model)
        {
            // Overwrites whatever the caller put in these fields, so every login carries this
            // app's code and white label key regardless of the model passed in.
            model.ExternalLoginAuthorization = CODE_APP;
            // WHITELABEL_KEY is a public static field, so changing it at run time changes the key
            // sent by later logins and auth code validations.
            model.Whitelabel = WHITELABEL_KEY;

            var json = await RestService.HttpPost("/User/Login", JsonConvert.SerializeObject(model, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonResultLogin>(json);
        }

        /// <summary>
        /// Valida o código de autenticação
        /// </summary>
        /// <param name="model">Model de validação do código de autenticação</param>
        /// <returns>Retorno de validação</returns>
        public static async Task<JsonResultValidateAuthCode> ValidateAuthCodeAsync(JsonValidateAuthCode model)
        {
            // Only login and auth code validation stamp the white label key; the other calls send
            // the model as given.
            model.WhiteLabel = WHITELABEL_KEY;

            // Every call passes the same "1" and false to HttpPost, so these arguments must be
            // changed together if the server expects something else for one route.
            var json = await RestService.HttpPost("/UserAuthorization/ValidateAuthCode", JsonConvert.SerializeObject(model, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonResultValidateAuthCode>(json);
        }

        /// <summary>
        /// Gera nova autorização
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns>Retorno</returns>
        public static async Task<JsonResultGenerateUserAuthorization> GenerateUserAuthorization(JsonGenerateUserAuthorization model)
        {
            var json = await RestService.HttpPost("/UserAuthorization/GenerateUserAuthorization", JsonConvert.SerializeObject(model, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonResultGenerateUserAuthorization>(json);
        }

        /// <summary>
        /// Verifica se o titular já aceitou os termos
        /// </summary>
        /// <param name="persongroup">Person group id</param>
        /// <returns>Retorno</returns>
        public static async Task<JsonTerms> IsSigned(JsonSendPersonGroupId persongroup)
        {
            // The caller must fill the person group id; a null model serializes to the JSON null
            // literal and is still posted.
            var json = await RestService.HttpPost("/TermsOfService/IsSigned", JsonConvert.SerializeObject(persongroup, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonTerms>(json);
        }

        /// <summary>
        /// Assina os termos do titular
        /// </summary>
        /// <param name="persongroup">Person group id</param>
        /// <returns>Retorno</returns>
        public static async Task<JsonBase> Sign(JsonSendPersonGroupId persongroup)
        {
            var json = await RestService.HttpPost("/TermsOfService/Sign", JsonConvert.SerializeObject(persongroup, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(json);
        }

        /// <summary>
        /// Cria um novo usuário
        /// </summary>
        /// <param name="data">Model com os dados para criar novo usuário</param>
        /// <returns>Retorno</returns>
        public static async Task<JsonBase> CreateUser(JsonCreateUser data)
        {
            // The result only carries the base response, so any identifier for the new user has to
            // be fetched afterwards, for example through GetUserGeneric.
            var json = await RestService.HttpPost("/User/CreateUser", JsonConvert.SerializeObject(data, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(json);
        }

        /// <summary>
        /// Retornar os dados do usuário e do cartão
        /// </summary>
        /// <param name="data">Model com os dados do usuário</param>
        /// <returns>Retorno</returns>
        public static async Task<JsonReturnGetUserGeneric> GetUserGeneric(JsonGetUserGeneric data)
        {
            var json = await RestService.HttpPost("/User/GetUserGeneric", JsonConvert.SerializeObject(data, JsonSerializerSettings), "1", false);
            return JsonConvert.DeserializeObject<JsonReturnGetUserGeneric>(json);
        }
    }
}
