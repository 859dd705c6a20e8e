/*
 * Keeps one static IP string, which is null until SetIP stores a value.
 */
namespace PRIBETRO.App.Code
{
    public class IPProvider
    {
        public static string IP => _ip;

        private static string _ip { get; set; }

        public static void SetIP(string ip)
        {
            _ip = ip;
        }
    }
}
