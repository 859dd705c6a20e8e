/*
 * Success flag and message returned for a user authorization request.
 */
namespace PRIBETRO.App.Models.User.Json
{
    public class JsonResultGenerateUserAuthorization
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
