/*
 * Contract for platform-specific device details. It exposes model, manufacturer, name and version
 * as strings plus a Version value, and identifiers such as IMEI and vendor id. It also offers the
 * phone number, an async hash built from an integer PIN, and an SMS read that takes two strings.
 */
using System;
using System.Threading.Tasks;

namespace PRIBETRO.App.Natives
{
    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string DeviceName { get; }
        string Version { get; }
        Version VersionNumber { get; }

        Task<string> GenerateDeviceHash(int pin);
        string GetIMEI();
        string GetOSVersion();
        string GetVendorIdentifier();
        string GetModel();
        string GetManufacturer();
        string GetDeviceName();
        string GetVersion();
        string GetPhoneNumber();
        string ReadGarritiaSMS(string where, string param);
    }
}
