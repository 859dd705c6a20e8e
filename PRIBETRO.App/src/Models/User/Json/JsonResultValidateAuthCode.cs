/*
 * Success flag and message returned after an auth code is validated.
 */
namespace PRIBETRO.App.Models.User.Json
{
    public class JsonResultValidateAuthCode
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
