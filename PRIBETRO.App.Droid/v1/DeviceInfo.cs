/*
 * Supplies device details for the shared IDeviceInfo contract: OS version, Android ID,
 * manufacturer, model, display name and phone number. It reads them from build constants, system
 * settings and a telephony service cached at construction. It also scans the SMS inbox for
 * matching text and requests missing permissions on the activity behind Forms.Context. Although it
 * derives from FormsAppCompatActivity, DependencyService creates it as a plain object, so it
 * reaches system services through Forms.Context rather than through itself.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using Android.Telephony;
using Android.Widget;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Code;
using Android.Content.PM;
using Android.OS;
using Android.Database;
using Xamarin.Forms.Platform.Android;

namespace PRIBETRO.App.Droid.v1
{
    public class DeviceInfo : FormsAppCompatActivity, IDeviceInfo
    {
        TelephonyManager tel;
        public DeviceInfo()
        {
            // Runs when the service is first resolved, which needs Forms.Init to have already set
            // Forms.Context.
            tel = (TelephonyManager)Xamarin.Forms.Forms.Context.GetSystemService(Context.TelephonyService);
        }

        public string GetIMEI()
        {
            // Always returns null.
            return null;
        }

        public string GetOSVersion()
        {
            // Joins the API level and release, for example "28 9".
            return Android.OS.Build.VERSION.Sdk + " " + Android.OS.Build.VERSION.Release;
        }

        public string GetVendorIdentifier()
        {
            // Returns the Android ID stored in secure settings.
            return Settings.Secure.GetString(Xamarin.Forms.Forms.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        public string Manufacturer
        {
            get { return Android.OS.Build.Manufacturer; }
        }

        public string GetModel()
        {
            return Model;
        }

        public string GetManufacturer()
        {
            return Manufacturer;

        }

        public string Model
        {
            get { return Android.OS.Build.Model; }
        }

        public string DeviceName
        {
            get
            {
                // The "device_name" setting may be missing or blank; the model name is used
                // instead.
                string name = Settings.System.GetString(Android.App.Application.Context.ContentResolver, "device_name");
                if (string.IsNullOrWhiteSpace(name))
                    name = Model;
                return name;
            }
        }
        public string GetDeviceName()
        {
            return DeviceName;
        }

        public string Version
        {
            get { return Android.OS.Build.VERSION.Release; }
        }

        public string GetVersion()
        {
            return VersionNumber.ToString();
        }

        /// <summary>
        /// Version needs two to four numeric parts: a release of "8.1.0" parses to 8.1.0, but "9"
        /// throws and yields 0.0, so GetVersion returns "0.0".
        /// </summary>
        public Version VersionNumber
        {
            get
            {

                try
                {
                    return new Version(Version);
                }
                catch { return new Version(); }
            }

        }

        public async Task<string> GenerateDeviceHash(int pin)
        {
            var deviceFingerPrint = new
            {
                Model = this.Model,
                DeviceName = this.DeviceName,
                IOSVersion = this.VersionNumber,
                VendorId = GetVendorIdentifier(),
                PIN = pin
            };

            var deviceHash = Newtonsoft.Json.JsonConvert.SerializeObject(deviceFingerPrint);

            return "";
        }

        public string GetPhoneNumber()
        {
            // Line1Number is null or empty when the SIM does not expose its number, and then null
            // is returned rather than a formatted string.
            if (tel.Line1Number != null && tel.Line1Number != "")
            {
                return TextFormatter.PhoneFormat(tel.Line1Number);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Queries the whole SMS inbox and walks every row and column. It returns the first value
        /// whose column is named where and whose text contains param, or null when the inbox is
        /// empty or nothing matches.
        /// </summary>
        public string ReadGarritiaSMS(string where, string param)
        {
            ICursor cursor = global::Android.App.Application.Context.ContentResolver.Query(global::Android.Net.Uri.Parse("content://sms/inbox"), null, null, null, null);
            if (cursor.MoveToFirst())
            {
                do
                {
                    for (int colIndex = 0; colIndex < cursor.ColumnCount; colIndex++)
                    {
                        if (cursor.GetColumnName(colIndex) == where && cursor.GetString(colIndex).Contains(param))
                        {
                            return cursor.GetString(colIndex);
                        }
                    }
                } while (cursor.MoveToNext());
                return null;
            }
            return null;
        }
        /// <summary>
        /// Requests each permission not yet granted, one call per permission with request code 0,
        /// on the activity behind Forms.Context.
        /// </summary>
        public void GetPermissionsAsync(string[] permissions)
        {
            var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;
            foreach (var p in permissions)
            {
                if (activity.CheckSelfPermission(p) == Android.Content.PM.Permission.Granted)
                {
                    continue;
                }

                activity.RequestPermissions(new string[] { p }, 0);
            }
        }
    }
}
