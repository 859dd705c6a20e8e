// Stand-in for the bank's REST API: what every route shares (reading the body, the session check, the replies).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PRIBETRO.Stubs.Api
{
    /// <summary>
    /// A business failure: the route answers Success=false with this message (and code).
    /// </summary>
    public class ApiError : Exception
    {
        public string Code { get; }

        public ApiError(string message, string code = null) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// Read-only view of a JSON object; names match ignoring case, and the first name present wins.
    /// </summary>
    public class Fields
    {
        readonly JsonElement element;

        public Fields(JsonElement element)
        {
            this.element = element;
        }

        public JsonElement? Get(params string[] names)
        {
            if (element.ValueKind != JsonValueKind.Object)
                return null;
            foreach (var name in names)
                foreach (var p in element.EnumerateObject())
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind != JsonValueKind.Null)
                        return p.Value;
            return null;
        }

        public string Str(params string[] names)
        {
            var v = Get(names);
            if (v == null)
                return null;
            return v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText();
        }

        public decimal Dec(params string[] names)
        {
            return decimal.TryParse(Str(names), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0m;
        }

        public long Long(params string[] names) => (long)Dec(names);

        public int Int(params string[] names) => (int)Dec(names);

        public bool? Bool(params string[] names) => bool.TryParse(Str(names), out var b) ? b : null;

        /// <summary>
        /// A date as the app sends it (ISO, with or without offset), in local time.
        /// </summary>
        public DateTime? Date(params string[] names)
        {
            if (!DateTime.TryParse(Str(names), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d))
                return null;
            return d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d;
        }

        public List<Fields> List(params string[] names)
        {
            var v = Get(names);
            return v?.ValueKind == JsonValueKind.Array ? v.Value.EnumerateArray().Select(e => new Fields(e)).ToList() : new List<Fields>();
        }

        public List<string> Strings(params string[] names)
        {
            var v = Get(names);
            return v?.ValueKind == JsonValueKind.Array
                ? v.Value.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => e.GetString()).ToList()
                : new List<string>();
        }
    }

    /// <summary>
    /// One request: its body fields, the store and, on session routes, the signed-in user.
    /// </summary>
    public sealed class Req : Fields
    {
        public Store Store { get; }
        public HttpContext Http { get; }
        public User User { get; internal set; }

        public Req(JsonElement body, Store store, HttpContext http) : base(body)
        {
            Store = store;
            Http = http;
        }

        /// <summary>
        /// The person group the body names (personGroupId or selectedGroup), which the user must belong to.
        /// </summary>
        public PersonGroup Group() => Store.GroupOf(User, Long("personGroupId", "selectedGroup"));

        /// <summary>
        /// The account of that group the body names (bank, bankBranch, bankAccount, bankAccountDigit), or its first one.
        /// </summary>
        public Account Account() => Store.AccountOf(Group(), Str("bank"), Str("bankBranch"), Str("bankAccount"), Str("bankAccountDigit"));
    }

    public static class Http
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// Maps a POST route. The handler returns the reply object (always sent with HTTP 200); an ApiError
        /// becomes a failure reply. With session, a missing, unknown or expired Bearer token answers PT013.
        /// </summary>
        public static void Post(WebApplication app, Store store, string route, Func<Req, object> handler, bool session = true)
        {
            app.MapPost(route, (RequestDelegate)(async ctx =>
            {
                var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                object reply;
                lock (store)
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text);
                        var req = new Req(doc.RootElement, store, ctx);
                        if (session)
                            req.User = store.CheckSession(Bearer(ctx));
                        reply = handler(req);
                    }
                    catch (ApiError e)
                    {
                        reply = Fail(e.Message, e.Code);
                    }
                    catch (JsonException)
                    {
                        reply = Fail("Requisição inválida.");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"API: erro em {route}: {e}");
                        reply = Fail("Não foi possível concluir a operação. Tente novamente.");
                    }
                }
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply, Json));
            }));
        }

        static string Bearer(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        /// <summary>
        /// Success reply: Success/Message/Code, then the properties of payload (which may override Message).
        /// </summary>
        public static JsonObject Ok(object payload = null, string message = null)
        {
            var reply = new JsonObject { ["Success"] = true, ["Message"] = message, ["Code"] = null };
            if (payload != null)
                foreach (var p in JsonSerializer.SerializeToNode(payload, Json).AsObject())
                    reply[p.Key] = p.Value?.DeepClone();
            return reply;
        }

        public static JsonObject Fail(string message, string code = null)
        {
            return new JsonObject { ["Success"] = false, ["Message"] = message, ["Code"] = code };
        }
    }
}
