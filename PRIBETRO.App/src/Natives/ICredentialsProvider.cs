/*
 * Contract that supplies the authorization header value as a string and takes no arguments.
 */
namespace PRIBETRO.App.Natives
{
    public interface ICredentialsProvider
    {
        string GetAuthHeaderValue();
    }
}
