// Stands in for the Android head's IPAddress (the address of the phone's Wi-Fi interface): the host reaches the
// Api stand-in over the loopback interface, so that is its address.
using PRIBETRO.App.Natives;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class IPAddress : IIPAddress
    {
        public string GetIpAddress()
        {
            return System.Net.IPAddress.Loopback.ToString();
        }
    }
}
