/*
 * Auth code check request with the login and a white-label value.
 */
namespace PRIBETRO.App.Models.User.Json
{
    public class JsonValidateAuthCode
    {
        public string AuthCode { get; set; }
        public string Login { get; set; }
        public string WhiteLabel { get; set; }
    }
}
