// Stands in for the Android head's v1.CredentialsProvider: the Basic credential "key:secret" in Base64, with the
// consumer key and secret taken from the environment (PRIBETRO_CONSUMER_KEY, PRIBETRO_CONSUMER_SECRET).
using System;
using System.Text;
using PRIBETRO.App.Natives;

namespace PRIBETRO.Stubs.Host.Natives
{
    public class CredentialsProvider : ICredentialsProvider
    {
        public string GetAuthHeaderValue()
        {
            string key = Environment.GetEnvironmentVariable("PRIBETRO_CONSUMER_KEY") ?? "";
            string secret = Environment.GetEnvironmentVariable("PRIBETRO_CONSUMER_SECRET") ?? "";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret));
        }
    }
}
