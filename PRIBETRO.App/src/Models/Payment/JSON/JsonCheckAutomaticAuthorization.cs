/*
 * JsonBase response with one general token flag and one flag each for boleto, DARF, GARE, FGTS and
 * GPS, the same kinds PaymentItemsModel lists.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Payment.JSON
{
    public class JsonCheckAutomaticAuthorization : JsonBase
    {
        public bool IsNecessaryToken { get; set; }
        public bool IsNecessaryTokenBoletoOut { get; set; }
        public bool IsNecessaryTokenDarfOut { get; set; }
        public bool IsNecessaryTokenGareOut { get; set; }
        public bool IsNecessaryTokenFgtsOut { get; set; }
        public bool IsNecessaryTokenGpsOut { get; set; }
    }
}
