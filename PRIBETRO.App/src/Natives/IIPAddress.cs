/*
 * Contract whose single method returns an IP address as a string.
 */
namespace PRIBETRO.App.Natives
{
    public interface IIPAddress
    {
        string GetIpAddress();
    }
}
