/*
 * Builds a Basic-style authorization value by joining two fixed strings with a colon and
 * base64-encoding their UTF-8 bytes.
 */
using System;
using System.Text;

namespace PRIBETRO.App.Droid.v1
{
    public class CredentialsProvider : PRIBETRO.App.Natives.ICredentialsProvider
    {
        public string GetAuthHeaderValue()
        {
            string toEncode = string.Format("{0}:{1}", "CONSUMER_KEY_PLACEHOLDER", "CONSUMER_SECRET_PLACEHOLDER");
            var enconde = Convert.ToBase64String(Encoding.UTF8.GetBytes(toEncode));

            return enconde;
        }
    }
}
