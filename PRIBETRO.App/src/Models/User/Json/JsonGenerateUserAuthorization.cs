/*
 * Request that pairs a login and auth code with the device's name and version.
 */
namespace PRIBETRO.App.Models.User.Json
{
    public class JsonGenerateUserAuthorization
    {
        public string Login { get; set; }
        public string AuthCode { get; set; }
        public string DeviceVersion { get; set; }
        public string DeviceName { get; set; }
    }
}
