/*
 * Request body holding only the login for which a token is generated.
 */
namespace PRIBETRO.App.Models.Authorization
{
    public class GenerateTokenModel
    {
        public string Login { get; set; }
    }
}
