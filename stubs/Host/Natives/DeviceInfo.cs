// Stands in for the Android head's v1.DeviceInfo (Android's Build values, settings and SMS inbox): describes the
// machine the host runs on. Its vendor identifier, like Android's ANDROID_ID, is made once and kept in the
// data folder; it has no telephone line and no SMS inbox.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using PRIBETRO.App.Natives;
using PRIBETRO.Stubs.Host.Platform;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class DeviceInfo : IDeviceInfo
    {
        public string Model => "Host " + Environment.OSVersion.Platform;

        public string Manufacturer => Environment.OSVersion.Platform.ToString();

        public string DeviceName => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();

        public Version VersionNumber => Environment.OSVersion.Version;

        public Task<string> GenerateDeviceHash(int pin)
        {
            string fingerprint = JsonSerializer.Serialize(new { Model, DeviceName, Version, VendorId = GetVendorIdentifier(), PIN = pin });
            return Task.FromResult(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(fingerprint))));
        }

        public string GetIMEI()
        {
            return null;
        }

        public string GetOSVersion()
        {
            return Environment.OSVersion.Version.Major + " " + Version;
        }

        public string GetVendorIdentifier()
        {
            string file = Path.Combine(HostFolders.DataDirectory, "device-id");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
            }

            return File.ReadAllText(file).Trim();
        }

        public string GetModel()
        {
            return Model;
        }

        public string GetManufacturer()
        {
            return Manufacturer;
        }

        public string GetDeviceName()
        {
            return DeviceName;
        }

        public string GetVersion()
        {
            return VersionNumber.ToString();
        }

        public string GetPhoneNumber()
        {
            return null;
        }

        public string ReadGarritiaSMS(string where, string param)
        {
            return null;
        }
    }
}
