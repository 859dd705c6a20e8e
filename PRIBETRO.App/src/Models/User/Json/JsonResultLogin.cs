/*
 * JsonBase response that carries the logged-in user as a LoginModel.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.User.Json
{
    public class JsonResultLogin : JsonBase
    {
        public LoginModel User { get; set; }
    }
}
