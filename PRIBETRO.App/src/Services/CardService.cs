/*
 * Wraps the server's card endpoints as static async calls. Each method turns its request model
 * into JSON with one shared settings object, posts it to a path under /Card through
 * RestService.HttpPost with the same trailing arguments, and parses the reply string into a
 * response model. Only GetCardListAsync builds its own body, reading the current person's
 * identifiers from LoginProvider, so those must be set before it runs. Apart from the settings, no
 * state is kept between calls, and callers decide the order of calls.
 */
using System;
using System.Threading.Tasks;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Card;
using PRIBETRO.App.Models.Money.Json;
using Newtonsoft.Json;

namespace PRIBETRO.App.Services
{
    /// <summary>
    /// Has no instance state, and every member is static, so callers reach it through the class
    /// name.
    /// </summary>
    public class CardService
    {
        /// <summary>
        /// Applied only when serializing request bodies, since replies are parsed with Newtonsoft's
        /// defaults. Unspecified writes DateTime values without converting them to another time
        /// zone.
        /// </summary>
        static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };

        /// <summary>
        /// LoginProvider is read before the first await, so the body reflects whichever person
        /// group is current when the call starts, even if it changes while the post is in flight.
        /// </summary>
        public async static Task<JsonCardList> GetCardListAsync()
        {
            // The anonymous type's property names become the JSON keys code, id and num, so
            // renaming them changes what the server receives.
            string data = JsonConvert.SerializeObject(new
            {
                code = LoginProvider.SocialSecurity,
                id = LoginProvider.CurrentPersonGroupId,
                num = LoginProvider.CurrentTaxNumberPersonGroup
            }, JsonSerializerSettings);
            // The trailing "1" and false are the same for every endpoint in this class.
            string response = await RestService.HttpPost("/Card/GetCardList", data, "1", false);
            // A failed post surfaces from the await, and a body that is not valid JSON makes
            // DeserializeObject throw. Either one reaches the caller through the returned task.
            return JsonConvert.DeserializeObject<JsonCardList>(response);
        }

        /// <summary>
        /// Like most methods here, the reply is read as JsonBase. Newtonsoft ignores JSON members
        /// with no matching property by default, so any extra fields the endpoint sends are
        /// dropped.
        /// </summary>
        public async static Task<JsonBase> BindUnnamedCard(JsonBindUnnamedCard data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/BindUnnamedCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> GenerateCardToken(JsonGenerateCardToken data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GenerateCardToken", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> ValidateCardToken(JsonValidateCardToken data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/ValidateCardToken", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> VerifyCardIsBound(JsonVerifyCardIsBound data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/VerifyCardIsBound", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> ActivateCard(JsonActivateCard data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/ActivateCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        /// <summary>
        /// Besides GetCardListAsync, this is the only method with a dedicated reply type, so
        /// JsonCardActionResult keeps fields that JsonBase would discard.
        /// </summary>
        public async static Task<JsonCardActionResult> GetCardActionStatus(JsonGetCardActionStatus data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GetCardActionStatus", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonCardActionResult>(response);
        }

        /// <summary>
        /// The reply is read as JsonBase, so only that type's properties reach the caller.
        /// </summary>
        public async static Task<JsonBase> GetCardByIdentifier(JsonGetCardByIdentifier data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GetCardByIdentifier", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> ChangePinCard(JsonChangePinCard data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/ChangePinCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }


        public async static Task<JsonBase> GetCardInformationByIdentifier(JsonGetCardInformationByIdentifier data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GetCardInformationByIdentifier", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> GetCardHolderContactByTokenAndIdentifier(JsonGetCardHolderContactByTokenAndIdentifier data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GetCardHolderContactByTokenAndIdentifier", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        public async static Task<JsonBase> UnblockCard(JsonUnblockCard data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/UnblockCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }

        /// <summary>
        /// The request model is serialized whole, so every serialized property of JsonBlockCard is
        /// sent in the body.
        /// </summary>
        public async static Task<JsonBase> BlockCard(JsonBlockCard data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/BlockCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }


        /// <summary>
        /// The request type is JsonGetPinCardActive, but the server route is chosen by the path
        /// string GetPinCardActiveByIdentifierCard, not by the type name.
        /// </summary>
        public async static Task<JsonBase> GetPinCardActiveByIdentifierCard(JsonGetPinCardActive data)
        {
            string _data = JsonConvert.SerializeObject(data, JsonSerializerSettings);
            string response = await RestService.HttpPost("/Card/GetPinCardActiveByIdentifierCard", _data, "1", false);
            return JsonConvert.DeserializeObject<JsonBase>(response);
        }
    }
}
