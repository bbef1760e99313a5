using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App
{
    /// <summary>
    /// The app's client of its server: every action is a JSON POST to /api/ACTION whose reply is
    /// read as an ApiResponse; scripts and media are plain GETs.
    /// </summary>
    internal static class ApiClient
    {
        const int TimeoutMs = 15000;

        public static readonly HttpClient Transport = new HttpClient();

        /// <summary>
        /// The server address, from the environment variable EVTAVO_SERVER when it is set.
        /// </summary>
        public static string ServerAddress => (Environment.GetEnvironmentVariable("EVTAVO_SERVER") ?? "https://app.example").TrimEnd('/');

        public static Task<ApiResponse> InitializeAsync()
        {
            return PostAsync("init", new JObject());
        }

        public static Task<ApiResponse> SendKeyedAsync(DocumentRecord session, string purchaseId, string purchaseToken, string productId)
        {
            return PostAsync("purchase", new JObject { ["Id"] = session?.Id, ["PurchaseId"] = purchaseId, ["Token"] = purchaseToken, ["ProductId"] = productId });
        }

        public static Task<ApiResponse> RegisterDeviceAsync(DocumentRecord session, string code)
        {
            return PostAsync("device", new JObject { ["Id"] = session?.Id, ["Code"] = code });
        }

        public static Task<ApiResponse> SendNamedAsync(DocumentRecord session, string text)
        {
            return PostAsync("named", new JObject { ["Id"] = session?.Id, ["Text"] = text });
        }

        /// <summary>
        /// Loads an item into the record as its selected item; mode tells how it was unlocked.
        /// </summary>
        public static Task<ApiResponse> SelectItemAsync(DocumentRecord session, int itemId, int mode)
        {
            return PostAsync("select", new JObject { ["Id"] = session.Id, ["ItemId"] = itemId, ["Mode"] = mode });
        }

        /// <summary>
        /// Unlocks an item for the record; the server takes its price in credits.
        /// </summary>
        public static Task<ApiResponse> UnlockItemAsync(DocumentRecord session, int itemId)
        {
            return PostAsync("unlock", new JObject { ["Id"] = session.Id, ["ItemId"] = itemId });
        }

        public static Task<byte[]> FetchBytesAsync(string path)
        {
            return SendAsync(() => Transport.GetByteArrayAsync(ServerAddress + "/" + path));
        }

        internal static async Task<ApiResponse> PostAsync(string action, JObject body)
        {
            var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage reply = await SendAsync(() => Transport.PostAsync(ServerAddress + "/api/" + action, content));
            string text = await reply.Content.ReadAsStringAsync();
            if (!text.StartsWith("{"))
            {
                reply.EnsureSuccessStatusCode();
            }
            return new ApiResponse(text);
        }

        static async Task<T> SendAsync<T>(Func<Task<T>> request)
        {
            try
            {
                return await request().WithTimeout(TimeoutMs);
            }
            catch (HttpRequestException exception) when (exception.StatusCode == null)
            {
                // Android's transport reports a connection that fails as a WebException.
                throw new WebException(exception.Message, exception, WebExceptionStatus.ConnectFailure, null);
            }
        }
    }
}
