/*
 * Each public call builds a relative path and an optional query string and hands them to Send,
 * which prefixes Settings.ApiUrl, adds a bearer header and a JSON body when given, and turns the
 * answer into the requested type. All calls share one HttpClient and one serializer setting.
 * IsOnline is the only instance method and the only one that blocks: it checks the device network,
 * then pings the server for at most three seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// The client of the server at Settings.ApiUrl. Every call but GetUser carries the token it is
    /// given; an answer other than success throws.
    /// </summary>
    public class ApiSync
    {
        /// <summary>
        /// Per-call headers go on each request, not on this shared client, so concurrent calls with
        /// different tokens cannot mix.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// Applied only when serializing request bodies; responses are read without these settings.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            // A row refers back to its table, which lists the row again.
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Answers at once: no network, no server answering within a few seconds, or OK.
        /// </summary>
        public EConnection IsOnline()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return EConnection.InternetOffline;
            try
            {
                // Task.Run keeps the request off the caller's synchronization context, so the
                // blocking Wait below does not wait on work queued to that same thread.
                var ping = Task.Run(() => _client.GetAsync(Settings.ApiUrl.TrimEnd('/') + "/api/ping"));
                // On timeout Wait returns false and && skips ping.Result; a reply that arrives in
                // time but with a non-2xx status also gives ApiOffline.
                return ping.Wait(TimeSpan.FromSeconds(3)) && ping.Result.IsSuccessStatusCode ? EConnection.OK : EConnection.ApiOffline;
            }
            catch (Exception)
            {
                // A request that faults before the timeout rethrows from Wait as an
                // AggregateException and ends here.
                return EConnection.ApiOffline;
            }
        }

        public static Task<User> GetUser(string login, string password)
        {
            // A null token sends no Authorization header; the credentials travel in the JSON body
            // as Username and Password.
            return Send<User>(HttpMethod.Post, "api/login", null, new { Username = login, Password = password });
        }

        public static Task<List<ServiceOrder>> GetServiceOrders(Token token, string identifiers)
        {
            return Send<List<ServiceOrder>>(HttpMethod.Get, "api/service-orders" + Query(("identifiers", identifiers)), token);
        }

        public static Task<List<Instrument>> GetInstruments(Token token, string identifiers)
        {
            return Send<List<Instrument>>(HttpMethod.Get, "api/instruments" + Query(("identifiers", identifiers)), token);
        }

        public static Task<List<Instrument>> GetInstruments(Token token, string customerIdentifier, string identifiers, string instrumentTypeIdentifier)
        {
            return Send<List<Instrument>>(HttpMethod.Get, "api/instruments" + Query(("customer", customerIdentifier), ("identifiers", identifiers), ("instrumentType", instrumentTypeIdentifier)), token);
        }

        public static Task<List<Instrument>> DownloadInstruments(Token token, string identifiers, string serviceOrderIdentifier, string sectorIdentifier)
        {
            return Send<List<Instrument>>(HttpMethod.Post, "api/instruments/download", token,
                new { Identifiers = identifiers, ServiceOrderIdentifier = serviceOrderIdentifier, SectorIdentifier = sectorIdentifier });
        }

        public static Task<List<Standard>> GetStandards(Token token, string identifiers)
        {
            return Send<List<Standard>>(HttpMethod.Get, "api/standards" + Query(("identifiers", identifiers)), token);
        }

        public static Task<List<Schedule>> GetSchedule(Token token, DateTime start, DateTime? end)
        {
            // A null end makes end?.ToString null, so Query leaves the end parameter out.
            return Send<List<Schedule>>(HttpMethod.Get, "api/schedules" + Query(("start", start.ToString("yyyy-MM-dd")), ("end", end?.ToString("yyyy-MM-dd"))), token);
        }

        /// <summary>
        /// Every list of the unit by its key; each value prints back to its JSON.
        /// </summary>
        public static async Task<Dictionary<string, object>> GetAll(Token token, string deviceId)
        {
            var all = await Send<JObject>(HttpMethod.Get, "api/sync/all" + Query(("deviceId", deviceId)), token);
            // Each value stays a JToken boxed as object. JObject property names are unique, so
            // ToDictionary cannot meet a duplicate key.
            return all.Properties().ToDictionary(p => p.Name, p => (object)p.Value);
        }

        public static Task<string> GetCode(Token token, string instrumentIdentifier, string serviceOrderIdentifier)
        {
            // The answer is read as a string, so the server has to reply with a JSON string
            // literal, quotes included.
            return Send<string>(HttpMethod.Get, "api/collections/code" + Query(("instrument", instrumentIdentifier), ("serviceOrder", serviceOrderIdentifier)), token);
        }

        public static Task<SyncResult> PostCollections(Token token, List<Collection> collections)
        {
            return Send<SyncResult>(HttpMethod.Post, "api/collections", token, collections);
        }

        public static Task<bool> SendRemoveCodes(Token token, string[] codes)
        {
            return Send<bool>(HttpMethod.Post, "api/collections/removed-codes", token, codes);
        }

        private static string Query(params (string Name, string Value)[] values)
        {
            // Only null values are dropped, and an empty string still gives "name=". Example:
            // ("customer", "a b") with ("identifiers", null) gives "?customer=a%20b".
            var given = values.Where(v => v.Value != null).Select(v => v.Name + "=" + Uri.EscapeDataString(v.Value)).ToList();
            return given.Count == 0 ? "" : "?" + string.Join("&", given);
        }

        private static async Task<T> Send<T>(HttpMethod method, string path, Token token, object body = null)
        {
            // TrimEnd plus the added "/" give one slash whether or not ApiUrl ends with one. A
            // path that starts with "/" would add a second.
            using (var request = new HttpRequestMessage(method, Settings.ApiUrl.TrimEnd('/') + "/" + path))
            {
                if (token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body, _jsonSettings), Encoding.UTF8, "application/json");
                using (var response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    // Any non-2xx status throws HttpRequestException before the body is read.
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }
    }
}
