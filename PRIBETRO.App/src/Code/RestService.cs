using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Posts JSON to the bank's REST service and returns the reply text. The session token that
    /// LoginProvider holds goes with every call once the user has signed in.
    /// </summary>
    public static class RestService
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Address of the REST service, set before the app starts (MainActivity names none; the Host sets it).
        /// </summary>
        public static string BaseAddress { get; set; }

        /// <summary>
        /// With returnEmptyOnError, a call that cannot reach the service gives an empty text
        /// instead of an exception.
        /// </summary>
        public static async Task<string> HttpPost(string route, string json, string apiVersion = "1", bool returnEmptyOnError = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, BaseAddress.TrimEnd('/') + route)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            request.Headers.Add("api-version", apiVersion);

            if (!string.IsNullOrEmpty(LoginProvider.Token))
                request.Headers.Add("Authorization", "Bearer " + LoginProvider.Token);

            try
            {
                var response = await Client.SendAsync(request);
                return await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException) when (returnEmptyOnError)
            {
                return string.Empty;
            }
        }
    }
}
