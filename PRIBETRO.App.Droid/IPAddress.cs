/*
 * Returns the device's IP address as text for the shared IIPAddress contract. It takes the last
 * address bound to the wlan0 interface, or the last address bound to ccmni0 when wlan0 does not
 * exist. It reports "N/A" when neither yields an address or any call throws.
 */
using Android.Net.Wifi;
using PRIBETRO.App.Natives;
using Java.Net;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Droid
{
    public class IPAddress : IIPAddress
    {
        public string GetIpAddress()
        {
            try
            {               
                var en = Java.Net.NetworkInterface.NetworkInterfaces;

                // GetByName returns null when no interface has that name, which sends control to
                // the ccmni0 branch.
                Java.Net.NetworkInterface intf = Java.Net.NetworkInterface.GetByName("wlan0");
                if (intf != null)
                {
                    var enumIpAddr = Java.Util.Collections.List(intf.InetAddresses);
                    // Counting down from the list size picks the last address: with two addresses,
                    // TotalValue goes 2 to 1 (skipped), then 0, and the second one is returned.
                    var TotalValue = enumIpAddr.Count;
                    foreach (InetAddress inetAddress in enumIpAddr)
                    {
                        TotalValue = TotalValue -   1;
                        if (TotalValue == 0)
                            return inetAddress.HostAddress;
                    }
                }
                else 
                {
                    var listIp = new List<string>();
                    // Each pass looks up ccmni0 by name, whatever interface was just taken from
                    // the enumeration, so the loop ends early on the first hit or runs once per
                    // interface.
                    while (en.HasMoreElements)
                    {
                        var enumIpAddr = ((Java.Net.NetworkInterface)en.NextElement()).InetAddresses;

                        intf = Java.Net.NetworkInterface.GetByName("ccmni0");
                        if (intf != null)
                        {
                            var enumIpAddr2 = Java.Util.Collections.List(intf.InetAddresses);
                            var TotalValue = enumIpAddr2.Count;
                            foreach (InetAddress inetAddress in enumIpAddr2)
                            {
                                TotalValue = TotalValue - 1;
                                if (TotalValue == 0)
                                {
                                    return inetAddress.HostAddress;
                                }                                
                            }
                        }
                    }
                }                
            }
			catch (Exception ex)
			{
                return "N/A";
            }

            // Reached when wlan0 has no addresses, or when ccmni0 is absent or has none.
            return "N/A";
        }
    }
}
