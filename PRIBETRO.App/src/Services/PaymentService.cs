/*
 * Wraps the server's "/Payment" endpoints. Each method builds a request body, serializes it with
 * Newtonsoft.Json, posts it through RestService.HttpPost and deserializes the reply into a typed
 * result. Most requests carry the signed-in user's identity from LoginProvider: SocialSecurity as
 * the tax number, CurrentPersonGroupId and, for some calls, the bank account fields. LoginProvider
 * must therefore be filled before any call. Payment and transfer submissions also add a token and
 * the device IP, and GeneratePaymentsAsync and both transfer methods race their post against a
 * fixed timer.
 */
using Newtonsoft.Json;
using PRIBETRO.App.Models.BillsToPay;
using PRIBETRO.App.Models.BillsToPay.JSON;
using PRIBETRO.App.Models.Favored;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Models.Payment.JSON;
using PRIBETRO.App.Models.Transfer;
using PRIBETRO.App.Models.Transfer.JSON;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using PRIBETRO.App.Code;
using PRIBETRO.App.Models;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.Extract.Json;

namespace PRIBETRO.App.Services
{
    public static class PaymentService
    {
        /// <summary>
        /// Used by most SerializeObject calls in this class. DateTimeZoneHandling.Unspecified
        /// writes DateTime values with their ticks unchanged and no time zone offset, so the server
        /// receives the clock time the app holds, for actualDate or the filter dates, without any
        /// UTC or local conversion.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };

        /// <summary>
        /// Obtém o detalhamento de títulos a pagar em determinado pagamento
        /// </summary>
        public static async Task<JsonItemToPayDetails> GetItemsToPayDetailsAsync(long itemId, long type)
        {
            // Members of an anonymous object become JSON property names exactly as written, such
            // as "itemId" and "taxNumber". Renaming a member therefore changes the request format.
            string json = JsonConvert.SerializeObject(
                new
                {
                    itemId = itemId,
                    type = type,
                    taxNumber = LoginProvider.SocialSecurity,
                    personGroupId = LoginProvider.CurrentPersonGroupId,
                    token = string.Empty,
                    bank = LoginProvider.Bank,
                    bankBranch = LoginProvider.BankBranch,
                    bankAccount = LoginProvider.BankAccount,
                    bankAccountDigit = LoginProvider.BankAccountDigit,
                }, JsonSerializerSettings);

            // Nothing in this class catches errors from this await, so any failure raised inside
            // RestService reaches the caller.
            string content = await RestService.HttpPost("/Payment/GetItemsToPayDetails", json);

            // The reply is returned without checking any success flag, so the caller must inspect
            // the result.
            return JsonConvert.DeserializeObject<JsonItemToPayDetails>(content);
        }

        /// <summary>
        /// The caller chooses the action by naming it. The url value is appended to "/Payment/", so
        /// url "X" posts to "/Payment/X".
        /// </summary>
        public static async Task<PRIBETRO.App.Code.JsonBase> CancelBillAsync(long paymentId, string url)
        {
            string json = JsonConvert.SerializeObject(
                new
                {
                    paymentId = paymentId,
                    taxNumber = LoginProvider.SocialSecurity,
                    personGroupId = LoginProvider.CurrentPersonGroupId,
                }, JsonSerializerSettings);
            // The body carries only the payment id and the user's identity, whatever action url
            // names.
            string content = await RestService.HttpPost("/Payment/" + url, json);

            // The reply is read as the shared Code.JsonBase type, so only its common fields are
            // available to the caller.
            return JsonConvert.DeserializeObject<Code.JsonBase>(content);
        }
        

        /// <summary>
        /// Retorna a lista de pagamentos programados
        /// </summary>
        /// <returns>Pagamentos programados</returns>
        public static async Task<JsonItemToPay> GetItemsToPayAsync(ItemsToPayFilter itemsToPayFilter, bool defaultFilter, int size, int index)
        {
            // Filter fields are copied from itemsToPayFilter and the page size from size. The
            // bank, branch, account and digit come from LoginProvider.
            string json = JsonConvert.SerializeObject(
                new
                {
                    taxNumber = LoginProvider.SocialSecurity,
                    personGroupId = LoginProvider.CurrentPersonGroupId,
                    wasAuthorized = itemsToPayFilter.WasAuthorized,
                    toDate = itemsToPayFilter.ToDate,
                    fromDate = itemsToPayFilter.FromDate,
                    dateType = itemsToPayFilter.DateType,
                    paymentType = itemsToPayFilter.PaymentType,
                    index = itemsToPayFilter.Index,
                    size = size,
                    tags = itemsToPayFilter.Tags,
                    billsToPayType = itemsToPayFilter.BillsToPayType,
                    bank = LoginProvider.Bank,
                    bankBranch = LoginProvider.BankBranch,
                    bankAccount = LoginProvider.BankAccount,
                    bankAccountDigit = LoginProvider.BankAccountDigit,
                }, JsonSerializerSettings);

            string content = await RestService.HttpPost("/Payment/GetItemsToPay", json);

            // An unsuccessful reply becomes an exception carrying the server's message, unless
            // that message equals AppMsg.APP0822. For example, Success false with Message APP0822
            // is returned normally, while Success false with any other message throws.
            var result = JsonConvert.DeserializeObject<JsonItemToPay>(content);

            if (!result.Success && result.Message != AppMsg.APP0822)
                throw new Exception(result.Message);

            // When execution reaches this return, either Success is true or the message matched
            // APP0822.
            return result;
        }

        public static async Task<JsonResultGenerateDarfPayment> GenerateDarfPaymentAsync(InputPaymentDarfModel inputPaymentDarfModel, string token)
        {
            // The caller's model is completed with the token, the tax number (in its Login
            // property), the person group and the device IP. These assignments overwrite anything
            // the model already held in those properties.
            inputPaymentDarfModel.Token = token;
            inputPaymentDarfModel.Login = LoginProvider.SocialSecurity;
            inputPaymentDarfModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;
            inputPaymentDarfModel.UseIpAddress = IPProvider.IP;

            // The whole model is serialized, so every public property of InputPaymentDarfModel
            // becomes part of the request.
            string json = JsonConvert.SerializeObject(inputPaymentDarfModel, JsonSerializerSettings);
            string content = await RestService.HttpPost("/Payment/GenerateDarfPayment", json);

            return JsonConvert.DeserializeObject<JsonResultGenerateDarfPayment>(content);
        }
        /// <summary> "Stored the image and items of the payment."
        /// Armazena a imagem e os itens de um determinado pagamento.
        /// </summary>
        /// <param name="inputPaymentImageModel">Dados de entrada.</param>
        /// <returns> Retorna a imagem armazenada e o item de um determinado pagamento.</returns>
        public static async Task<JsonResultSavePaymentImage> SavePaymentImageAsync(InputPaymentImageModel inputPaymentImageModel)
        {
            // The input model is sent as it is. Unlike the generate methods, this one adds no
            // identity, token or IP.
            string json = JsonConvert.SerializeObject(inputPaymentImageModel, JsonSerializerSettings);
            string content = await RestService.HttpPost("/Payment/SavePaymentImage", json);

            return JsonConvert.DeserializeObject<JsonResultSavePaymentImage>(content);
        }

        /// <summary>
        /// "Gets the payment image."
        /// Obtém uma imagem de pagamento.
        /// </summary>
        /// <returns>Return a payment image.</returns>
        public static async Task<JsonGetPaymentImage> GetPaymentImageAsync(long noteId)
        {
            // The shorthand member noteId produces a JSON property named "noteId".
            string json = JsonConvert.SerializeObject(
                new
                {
                    taxNumber = LoginProvider.SocialSecurity,
                    personGroupId = LoginProvider.CurrentPersonGroupId,
                    noteId
                }, JsonSerializerSettings);
            string content = await RestService.HttpPost("/Payment/GetPaymentImage", json);

            return JsonConvert.DeserializeObject<JsonGetPaymentImage>(content);
        }

        public static async Task<JsonResultGenerateBoletoOutPayment> GenerateBoletoOutPaymentAsync(InputPaymentBoletoModel inputPaymentBoletoOutModel, string token)
        {
            // Follows the same completion steps as GenerateDarfPaymentAsync, except that the tax
            // number goes into TaxNumber rather than Login.
            inputPaymentBoletoOutModel.Token = token;
            inputPaymentBoletoOutModel.TaxNumber = LoginProvider.SocialSecurity;
            inputPaymentBoletoOutModel.PersonGroupId = LoginProvider.CurrentPersonGroupId;
            inputPaymentBoletoOutModel.UseIpAddress = IPProvider.IP;

            string json = JsonConvert.SerializeObject(inputPaymentBoletoOutModel, JsonSerializerSettings);
            string content = await RestService.HttpPost("/Payment/GenerateBoletoOutPayment", json);

            // The result is returned without inspection, so the caller must check the outcome.
            var result = JsonConvert.DeserializeObject<JsonResultGenerateBoletoOutPayment>(content);

            return result;
        }

        public static async Task<JsonGeneratePayment> GeneratePaymentsAsync(PaymentItemsModel PaymentItems, string token)
        {
            // The try block turns a transport failure anywhere in the submission into a plain
            // Exception that carries the app's own error text.
            try
            {
                // Boletos, DARFs, GAREs, FGTS and GPS items are bundled into one PaymentModel, so
                // a single post submits all of them together with the token and the IP.
                string json = JsonConvert.SerializeObject(new PaymentModel
                {
                    TaxNumber = LoginProvider.SocialSecurity,
                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                    Token = token,
                    UseIpAddress = IPProvider.IP,
                    JsonGenerateBoletoOutPayment = PaymentItems.Boletos,
                    JsonGenerateDarfPayment = PaymentItems.Darfs,
                    JsonGenerateGarePayment = PaymentItems.Gares,
                    JsonGenerateFgtsPayment = PaymentItems.Fgts,
                    JsonGenerateGpsPayment = PaymentItems.Gps
                }, JsonSerializerSettings);

                // The post is started but not awaited yet, so that it can be raced against the
                // timer below.
                var contentTask = RestService.HttpPost("/Payment/GeneratePayments", json);
                // 90000 ms, that is 90 seconds, is the longest this method waits for the server.
                var delayTask = Task.Delay(90000);

                // Task.WhenAny completes with whichever task finishes first. If the timer wins,
                // the OperationCanceledException thrown here is not an HttpRequestException, so
                // the catch below lets it pass straight to the caller.
                if (await Task.WhenAny(contentTask, delayTask) == delayTask)
                    throw new OperationCanceledException(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);

                // The post has already finished at this point, so this await returns the body at
                // once or rethrows the post's exception, which the catch below handles if it is an
                // HttpRequestException.
                string content = await contentTask;

                return JsonConvert.DeserializeObject<JsonGeneratePayment>(content);
            }
            catch (System.Net.Http.HttpRequestException)
            {
                // Only HttpRequestException is mapped to this message. The timeout exception, JSON
                // errors and other failures propagate unchanged.
                throw new Exception(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);
            }
        }

        /// <summary>
        /// The caller's model is serialized as given. Unlike the payment generators, this method
        /// adds no token, identity or IP.
        /// </summary>
        public static async Task<JsonMoneyTransferOut> GenerateMoneyTransferOutAsync(MoneyTransferModel moneyTransferModel)
        {
            var json = JsonConvert.SerializeObject(moneyTransferModel, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GenerateMoneyTransfer", json);
            // The limit is 30000 ms, or 30 seconds, a third of the limit in GeneratePaymentsAsync.
            // When the timer wins, the same message text is thrown as there. Here, though, no
            // catch maps an HttpRequestException, so one raised by the post reaches the caller
            // unchanged.
            var delayTask = Task.Delay(30000);

            if (await Task.WhenAny(contentTask, delayTask) == delayTask)
                throw new OperationCanceledException(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);

            var content = await contentTask;

            return JsonConvert.DeserializeObject<JsonMoneyTransferOut>(content);
        }

        /// <summary>
        /// Uses the same flow and 30-second limit as GenerateMoneyTransferOutAsync, but posts to
        /// the internal transfer endpoint. The reply is read into the same JsonMoneyTransferOut
        /// type.
        /// </summary>
        public static async Task<JsonMoneyTransferOut> GenerateInternalTransferAsync(MoneyTransferModel moneyTransferModel)
        {
            var json = JsonConvert.SerializeObject(moneyTransferModel, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GenerateInternalTransfer", json);
            var delayTask = Task.Delay(30000);

            if (await Task.WhenAny(contentTask, delayTask) == delayTask)
                throw new OperationCanceledException(AppMsg.AppAlertHttpRequestError + AppMsg.APP0284);

            var content = await contentTask;

            return JsonConvert.DeserializeObject<JsonMoneyTransferOut>(content);
        }
        /// <summary>
        /// HOM - State -> server process
        /// Faz a leitura de uma imagem de pagamento.
        /// </summary>
        /// <returns>Retorna uma imagem específica.</returns>
        public static async Task<JsonReturnGetSpecificImage> GetSpecificImageAsync(long paymentImageId)
        {
            // The image is identified by its id and the person group only, with no tax number.
            // useDefaultColor is always sent as true.
            string json = JsonConvert.SerializeObject(
                new
                {
                    paymentImageId,
                    useDefaultColor = true,
                    personGroupId = LoginProvider.CurrentPersonGroupId
                }, JsonSerializerSettings);
            string content = await RestService.HttpPost("/Payment/GetSpecificPaymentImage", json);

            // The reply is returned without any check on its content.
            return JsonConvert.DeserializeObject<JsonReturnGetSpecificImage>(content);
        }


        /// <summary>
        /// HOM ESTADO -> PRIBETRO.App 18/04/2018 server process:
        /// Get do date of the payment approved
        /// </summary>
        /// <param name="actualDate">The date actual.</param>
        /// <returns>Return the date.</returns>
        public static async Task<DateTime> GetExpectedDatePaymentAsync(DateTime actualDate, string barcode)
        {
            // Posts to the same endpoint as the overload below, with a barcode added to the body.
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                actualDate,
                barcode
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetExpectedDatePayment", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonResultExpectedDatePayment>(content);
            // Only ExpectedDatePayment is kept from the reply and converted with
            // Convert.ToDateTime. Any other field of the result, such as a message, is discarded.
            // If the value arrives as a string, it is parsed with the current culture's date
            // format.
            return Convert.ToDateTime(result.ExpectedDatePayment);
        }

        /// <summary>
        /// 20171196 - Mobile - obter data de vencimento do pagamento (2)
        /// </summary>
        /// <param name="actualDate">Data atual</param>
        /// <returns>Retonar a data de vencimento do pagamento</returns>
        public static async Task<JsonResultExpectedDatePayment> GetExpectedDatePaymentAsync(DateTime actualDate)
        {
            // Sends the same request as the barcode overload, minus the barcode, and returns the
            // whole result so the caller can read more than the date.
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                actualDate
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetExpectedDatePayment", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonResultExpectedDatePayment>(content);
            return result;
        }

        /// <summary>
        /// Pagamento automático de Títulos Públicos
        /// </summary>
        /// <returns> A concesísonária </returns>
        public static async Task<JsonConcessionaire> GetConcessionaireAsync(string concessionaireCode, string concessionaireSegment)
        {
            // The concessionaire code and segment are sent exactly as the caller passes them.
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                concessionaireCode,
                concessionaireSegment
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetConcessionaire", json);

            var content = await contentTask;

            // The result is returned unchecked, so the caller decides what an unsuccessful lookup
            // means.
            var result = JsonConvert.DeserializeObject<JsonConcessionaire>(content);
            return result;
        }

        /// <summary>
        /// Check if the payment need be automatic authorization 
        /// </summary>
        public static async Task<JsonCheckAutomaticAuthorization> CheckAutomaticAuthorizationAsync(PaymentType paymentType = PaymentType.Undefined)
        {
            // When the method is called without an argument, paymentType is sent as
            // PaymentType.Undefined.
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                paymentType = paymentType,
                personGroupId = LoginProvider.CurrentPersonGroupId,
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/CheckAutomaticAuthorization", json);

            var content = await contentTask;

            // The caller reads the decision about automatic authorization from the returned
            // object, since this method does not act on it.
            var result = JsonConvert.DeserializeObject<JsonCheckAutomaticAuthorization>(content);
            return result;
        }

        /// <summary>
        /// Get paste list
        /// </summary>
        /// <param name="tag">Search tag nome</param> 
        public static async Task<JsonGetTags> GetTagsAsync(string tag)
        {
            // The search text goes out in the "tag" property exactly as given.
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                tag,
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetTags", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonGetTags>(content);
            return result;
        }

        /// <summary>
        /// 20171105 - Mobile - Transferência C/C outros bancos - get expected date
        /// </summary>
        /// <param name="actualDate">Data atual</param>
        /// <returns>Devolve a data de confirmação da transferência</returns>
        public static async Task<DateTime> GetExpectedDateMoneyTransferAsync(DateTime actualDate, string bankCode, BankingDataAccountType accountType)
        {
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                actualDate,
                bankCode,
                accountType
            });

            var contentTask = RestService.HttpPost("/Payment/GetExpectedDateMoneyTransfer", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonGetMoneyTransferExpectedDateResponse>(content);
            // Only ExpectedDate is returned, converted with Convert.ToDateTime, and the rest of
            // the reply is dropped.
            return Convert.ToDateTime(result.ExpectedDate);
        }

        /// <summary>
        /// Builds a pending internal transfer from a favored record and the transfer's value and
        /// token. PersonGroupId is taken from moneyTransfer, whereas most requests here read it
        /// from LoginProvider.
        /// </summary>
        public static async Task<JsonDefaultResponse<jsonPendingInternalTransfer>> GeneratePreInternalTransfer(FavoredMerged favored, MoneyTransferModel moneyTransfer)
        {
            // An 11-digit number gets "55" prepended. For example, "11900000000" becomes
            // "5511900000000". Numbers of any other length are sent unchanged. This changes the
            // caller's FavoredMerged object in place, so the new value stays after the call.
            if (favored.Number.Length == 11)
                favored.Number = "55" + favored.Number;

            // The device IP comes from the platform's IIPAddress implementation through Xamarin's
            // DependencyService, not from the IPProvider.IP value the other methods use.
            string ipAdress = DependencyService.Get<IIPAddress>().GetIpAddress();

            // These members are PascalCase, so the JSON properties are "FavoredMerged",
            // "TransferValue" and so on, unlike the camelCase bodies elsewhere. The favored object
            // is serialized whole, including the number adjusted above.
            var json = JsonConvert.SerializeObject(new
            {
                FavoredMerged = favored,
                PersonGroupId = moneyTransfer.PersonGroupId,
                TransferValue = moneyTransfer.Value,
                UseIpAddress = ipAdress,
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit,
                Token = moneyTransfer.Token,
                TaxNumber = LoginProvider.SocialSecurity
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GeneratePendingInternalTransfer", json);

            var content = await contentTask;

            // The reply is read into the generic JsonDefaultResponse wrapper around
            // jsonPendingInternalTransfer and returned unchecked.
            var result = JsonConvert.DeserializeObject<JsonDefaultResponse<jsonPendingInternalTransfer>>(content);
            return result;
        }

        /// <summary>
        /// The barcode is sent exactly as passed, so the caller must do any cleanup of the typed or
        /// scanned value first.
        /// </summary>
        public static async Task<JsonGetInfosCIPByBarcode> GetInfosCIPByBarcode(string barcode)
        {
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                barcode,
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetInfosCIPByBarcode", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonGetInfosCIPByBarcode>(content);
            return result;
        }

        /// <summary>
        /// Sends the same request as GetInfosCIPByBarcode, but with a fixed barcode in place of a
        /// parameter.
        /// </summary>
        public static async Task<JsonGetInfosCIPByBarcode> getInfosTeste()
        {
            var json = JsonConvert.SerializeObject(new
            {
                taxNumber = LoginProvider.SocialSecurity,
                personGroupId = LoginProvider.CurrentPersonGroupId,
                barcode = "34198815000000299761090038813292938333347000",
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetInfosCIPByBarcode", json);

            var content = await contentTask;

            var result = JsonConvert.DeserializeObject<JsonGetInfosCIPByBarcode>(content);
            return result;
        }
        
        /// <summary>
        /// Requests the rate value for a transfer. This request carries no tax number, only the
        /// person group from LoginProvider. The amount, favoredId, the destination bank data, the
        /// account type and the isInternalTransfer flag are all forwarded.
        /// </summary>
        public static async Task<JsonGetRateValueResult> GetMoneyTransferRateValue(decimal transferValue, long favoredId, string toBankCode, string toBankBranch, string toBankAccount, string toBankAccountDigit, BankingDataAccountType accountType, bool isInternalTransfer)
        {
            var json = JsonConvert.SerializeObject(new
            {
                personGroupId = LoginProvider.CurrentPersonGroupId,
                transferValue,
                isInternalTransfer,
                favoredId,
                toBankCode,
                toBankBranch,
                toBankAccount,
                toBankAccountDigit,
                accountType
            }, JsonSerializerSettings);

            var contentTask = RestService.HttpPost("/Payment/GetRateValue", json);

            var content = await contentTask;

            // The result is returned without checking it, so the caller must read any success flag
            // or message.
            var result = JsonConvert.DeserializeObject<JsonGetRateValueResult>(content);
            return result;
        }
    }
}
