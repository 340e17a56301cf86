// Stand-in for the back end, written for local runs: sign-in, device service routes and blob storage on one port.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using QuadeVio.Catalyst.Server;
using static QuadeVio.Catalyst.Server.Store;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var db = new Store(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

// Collapse doubled slashes (the client builds some paths with "//"), then require a bearer token on the device service and the charts.
app.Use(async (c, next) =>
{
    string p = c.Request.Path.Value ?? "/";
    if (p.Contains("//")) c.Request.Path = Regex.Replace(p, "/{2,}", "/");
    JsonObject claims = null;
    bool secured = c.Request.Path.StartsWithSegments("/deviceservice") && !c.Request.Path.Equals("/deviceservice/healthcheck", StringComparison.OrdinalIgnoreCase)
        || c.Request.Path.StartsWithSegments("/Charting");
    string h = c.Request.Headers.Authorization.ToString();
    if (secured && h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) c.Items["jwt"] = claims = db.ReadToken(h[7..].Trim(), "access");
    if (secured && claims == null)
    {
        c.Response.StatusCode = 401;
        c.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
        await c.Response.WriteAsync("A valid bearer token is required.");
    }
    else await next();
    app.Logger.LogInformation("{Method} {Path} -> {Status}", c.Request.Method, c.Request.Path + c.Request.QueryString, c.Response.StatusCode);
});
app.UseRouting();

var relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult J(JsonNode n) => Results.Text(n.ToJsonString(relaxed), "application/json; charset=utf-8");
static IResult Err(int code, string text) => Results.Text(text, "text/plain; charset=utf-8", null, code);
static long Since(HttpContext c) => long.TryParse(c.Request.Query["updated"], out var t) ? t : 0;
static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
static async Task<JsonArray> ReadArray(HttpContext c)
{
    try
    {
        var n = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync(), CaseInsensitive);
        return n as JsonArray ?? (n is JsonObject o ? new JsonArray(CaseInsensitive, o) : null);
    }
    catch (Exception) { return null; }
}

// Runs f under the store lock for the token's organization and user; the route's organization must be the token's.
IResult With(HttpContext c, string orgId, Func<JsonObject, JsonObject, IResult> f)
{
    var jwt = (JsonObject)c.Items["jwt"];
    lock (db)
    {
        var org = db.Org(orgId ?? S(jwt["organization_id"]));
        if (org == null) return Err(404, "Unknown organization.");
        if (!Eq(S(org["OrganizationId"]), S(jwt["organization_id"]))) return Err(403, "The token belongs to another organization.");
        var user = User(org, S(jwt["sub"]));
        return user == null || !Active(user) ? Err(403, "The user is not active.") : f(org, user);
    }
}
IResult WithStudent(HttpContext c, string orgId, string sc, Func<JsonObject, JsonObject, IResult> f) => With(c, orgId, (org, user) =>
{
    var s = Student(org, sc);
    return s == null ? Err(404, "Unknown student.") : !CanSee(org, user, sc) ? Err(403, "The student is not accessible to this user.") : f(org, s);
});
IResult Self(JsonObject user, string id, Func<IResult> f) => Eq(S(user["PortalUserId"]), id) ? f() : Err(403, "A user may only ask for their own records.");

// ---- sign-in ----
static string H(string s) => WebUtility.HtmlEncode(s ?? "");
static IResult LoginPage(string redirect, string state, string nonce, string client, string error) => Results.Content(
    "<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width=device-width\"><title>Sign in</title></head><body><h1>Sign in</h1>"
    + (error == null ? "" : $"<p id=\"error\">{H(error)}</p>")
    + "<form method=\"post\" action=\"/connect/authorize\">"
    + "<label>User name <input id=\"username\" name=\"username\" autocomplete=\"username\"></label><br>"
    + "<label>Password <input id=\"password\" name=\"password\" type=\"password\"></label><br>"
    + $"<input type=\"hidden\" name=\"redirect_uri\" value=\"{H(redirect)}\"><input type=\"hidden\" name=\"state\" value=\"{H(state)}\">"
    + $"<input type=\"hidden\" name=\"nonce\" value=\"{H(nonce)}\"><input type=\"hidden\" name=\"client_id\" value=\"{H(client)}\">"
    + "<button id=\"signin\" type=\"submit\">Sign in</button></form></body></html>", "text/html; charset=utf-8");

app.MapGet("/", () => "Healthy");
app.MapGet("/connect/authorize", (HttpContext c) =>
{
    var q = c.Request.Query;
    return string.IsNullOrEmpty(q["redirect_uri"]) ? Err(400, "redirect_uri is required.") : LoginPage(q["redirect_uri"], q["state"], q["nonce"], q["client_id"], null);
});
app.MapPost("/connect/authorize", async (HttpContext c) =>
{
    if (!c.Request.HasFormContentType) return Err(400, "A form post is expected.");
    var f = await c.Request.ReadFormAsync();
    string redirect = f["redirect_uri"];
    if (string.IsNullOrEmpty(redirect)) return Err(400, "redirect_uri is required.");
    string code;
    lock (db)
    {
        var (org, user) = db.FindLogin(f["username"], f["password"]);
        code = user == null ? null : db.NewCode(org, user, redirect);
    }
    if (code == null) return LoginPage(redirect, f["state"], f["nonce"], f["client_id"], "Wrong user name or password.");
    return Results.Redirect($"{redirect}{(redirect.Contains('?') ? '&' : '?')}code={code}&state={Uri.EscapeDataString(f["state"].ToString())}");
});
app.MapPost("/connect/token", async (HttpContext c) =>
{
    if (!c.Request.HasFormContentType) return Results.Json(new { error = "invalid_request" }, statusCode: 400);
    var f = await c.Request.ReadFormAsync();
    string type = f["grant_type"];
    if (type != "authorization_code" && type != "refresh_token") return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    // client_id, client_secret and code_verifier are not passed to Grant here, whereas under OAuth
    // 2.0 the token endpoint authenticates the client or checks that the code was issued to its
    // client_id.
    var t = db.Grant(type, type == "refresh_token" ? f["refresh_token"] : f["code"], f["redirect_uri"]);
    return t == null ? Results.Json(new { error = "invalid_grant" }, statusCode: 400) : J(t);
});

// ---- device service ----
var d = app.MapGroup("/deviceservice");
d.MapGet("/healthcheck", () => "Healthy");
d.MapPost("/v1/registration/{org}/uuid/{device}/name/{name}/user/{user}/devices", (HttpContext c, string org, string device, string name, string user) =>
    With(c, org, (o, u) => Self(u, user, () =>
    {
        var dev = Device(o, device);
        (dev["Name"], dev["UserId"], dev["RegisteredUtc"]) = (name, user, DateTime.UtcNow);
        return Results.Ok();
    })));
d.MapGet("/v1/selectivesync/organization/{org}/user/{user}/currentVersion/{version}/registration", (HttpContext c, string org, string user, string version) =>
    With(c, org, (o, u) => Self(u, user, () => J(new JsonObject
    {
        ["OrgainizationId"] = S(o["OrganizationId"]), ["SiteId"] = o["SiteId"]?.DeepClone(), ["RegisteredToUser"] = user,
        ["LastSyncDate"] = DateTime.UtcNow, ["LastSyncAttempt"] = DateTime.UtcNow, ["LastRunDate"] = null,
        ["LatestVersion"] = o["LatestVersion"]?.DeepClone() ?? 1, ["SyncIndividualStudents"] = o["SyncIndividualStudents"]?.DeepClone() ?? 0,
    }))));
d.MapPost("/v1/registration/{org}/deviceId/{device}/devicedetails", (HttpContext c, string org, string device) => With(c, org, (o, u) =>
{
    var details = new JsonObject();
    foreach (var h in c.Request.Headers.Where(h => h.Key != "Authorization")) details[h.Key] = h.Value.ToString();
    var dev = Device(o, device);
    (dev["Details"], dev["LastLoginUtc"], dev["LastUserId"]) = (details, DateTime.UtcNow, S(u["PortalUserId"]));
    return Results.Ok();
}));
d.MapGet("/v1/SupportedMobileVersions", () => J(db.Seed["SupportedMobileVersions"]?.DeepClone() ?? new JsonArray()));

const string O = "/v1/selectivesyncv2/organization/{org}";
d.MapGet(O, (HttpContext c, string org) => With(c, org, (o, u) => J(Out(o))));
d.MapGet(O + "/user/{user}/siteuser", (HttpContext c, string org, string user) => With(c, org, (o, u) => Self(u, user, () => J(Out(u)))));
d.MapGet(O + "/user/{user}/accessiblestudents", (HttpContext c, string org, string user) => With(c, org, (o, u) => Self(u, user, () =>
    J(new JsonArray(Accessible(o, u).Select(s => (JsonNode)new JsonObject
    {
        ["StudentCaseId"] = S(s["StudentCaseId"]), ["PortalUserId"] = user, ["FirstName"] = S(s["FirstName"]), ["LastName"] = S(s["LastName"]),
        ["StudentCode"] = S(s["StudentCode"]), ["BatchKey"] = Hash(user, "batch"),
    }).ToArray())))));
d.MapGet(O + "/user/{user}/securitypolicies", (HttpContext c, string org, string user) => With(c, org, (o, u) => Self(u, user, () =>
    J(new JsonArray(Accessible(o, u).Select(s => (JsonNode)new JsonObject
    {
        ["Id"] = Hash(user, S(s["StudentCaseId"])), ["StudentCaseId"] = S(s["StudentCaseId"]), ["OrganizationId"] = S(o["OrganizationId"]),
        ["PortalUserId"] = user, ["BatchKey"] = Hash(user, "batch"), ["IsDeleted"] = false,
    }).ToArray())))));
d.MapGet(O + "/{list}", (HttpContext c, string org, string list) =>
    With(c, org, (o, u) => OrgLists.Contains(list.ToLowerInvariant()) ? J(List(o, list, Since(c))) : Err(404, "Unknown list.")));
d.MapGet(O + "/student/{sc}", (HttpContext c, string org, string sc) => WithStudent(c, org, sc, (o, s) => J(Out(s))));
d.MapGet(O + "/student/{sc}/{list}", (HttpContext c, string org, string sc, string list) => WithStudent(c, org, sc, (o, s) =>
    StudentLists.Contains(list.ToLowerInvariant()) ? J(List(s, list, Since(c))) : Err(404, "Unknown list.")));
d.MapGet("/v1/selectivesyncv2/getsoapnoteresponses/new/organization/{org}/student/{sc}", (HttpContext c, string org, string sc) =>
    WithStudent(c, org, sc, (o, s) => J(List(s, "soapnoteresponses", Since(c)))));
d.MapGet("/v3/organizations/{org}/students/{sc}/fetch", (HttpContext c, string org, string sc) => WithStudent(c, org, sc, (o, s) =>
    J(new JsonObject(TrialLists.Select(n => KeyValuePair.Create(n, (JsonNode)List(s, n, 0)))))));
d.MapGet("/v3/formresponses/form/{form}/student/{sc}", (HttpContext c, string form, string sc) =>
    WithStudent(c, null, sc, (o, s) => J(List(s, "formresponses", 0, r => Eq(S(r["FormId"]), form)))));
d.MapGet("/v3/formresponses/formresponse/{id}", (HttpContext c, string id) => With(c, null, (o, u) =>
    J(new JsonArray(Accessible(o, u).SelectMany(s => new[] { "formresponseanswers", "soapnoteresponseanswers" }.SelectMany(n => List(s, n, 0, r => Eq(S(r["FormResponseId"]), id))))
        .Select(r => r.DeepClone()).ToArray()))));

// ---- blob access: one container-wide signature per container ("video" or "documents") of the organization ----
d.MapPost("/v1/azureAccess", async (HttpContext c) =>
{
    var body = (await ReadArray(c))?.FirstOrDefault() as JsonObject;
    string container = S(body?["Container"]);
    if (container != "video" && container != "documents") return Err(400, "Container must be video or documents.");
    return With(c, null, (o, u) => J(new JsonObject
    {
        ["Container"] = container,
        ["Tokens"] = new JsonArray(((body["Students"] as JsonArray) ?? new JsonArray()).Select(S).Where(id => Student(o, id) != null && CanSee(o, u, id))
            .Select(id => (JsonNode)db.Sas(Base(c), o, container, id)).ToArray()),
    }));
});
d.MapGet("/v1/azureAccess", (HttpContext c) =>
{
    string container = c.Request.Query["container"];
    return container != "video" && container != "documents" ? Err(400, "Container must be video or documents.")
        : With(c, null, (o, u) => J(db.Sas(Base(c), o, container, Guid.Empty.ToString())));
});

// ---- uploads ----
d.MapPost("/v2/SyncCommands", async (HttpContext c) =>
{
    var items = await ReadArray(c);
    return items == null ? Err(400, "A JSON array of commands is expected.") : With(c, null, (o, u) =>
        items.OfType<JsonObject>().Any(i => S(i["OrganizationId"]) is string x && Guid.TryParse(x, out var g) && g != Guid.Empty && !Eq(x, S(o["OrganizationId"])))
            ? Err(403, "A command belongs to another organization.") : J(new JsonObject { ["Received"] = db.Upload(o, items) }));
});
d.MapPost("/v1/organizations/{org}/SyncCommands", async (HttpContext c, string org) =>
{
    var items = await ReadArray(c);
    return items == null ? Err(400, "A JSON array of commands is expected.") : With(c, org, (o, u) => J(new JsonObject { ["Received"] = db.Upload(o, items) }));
});
d.MapGet("/v2/SyncCommands", (HttpContext c) => With(c, null, (o, u) => J(o["_commands"]?.DeepClone() ?? new JsonArray())));

// ---- charts: stands in for the chart renderer, which draws no chart here: a known target's chart is a white PNG of the
// size asked for (850x450 times ResolutionMultiplier); the chosen options show in the request's line in the log ----
static byte[] WhitePng(int width, int height)
{
    static byte[] Be(int v) => BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
    var raw = new MemoryStream();
    using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
        for (int y = 0; y < height; y++) { z.WriteByte(0); z.Write(Enumerable.Repeat((byte)255, width).ToArray()); }
    var png = new MemoryStream();
    png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
    void Chunk(string type, byte[] data)
    {
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = ~0u;
        foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
        png.Write(Be(data.Length)); png.Write(body); png.Write(Be((int)~crc));
    }
    Chunk("IHDR", Be(width).Concat(Be(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray()); // 8-bit greyscale
    Chunk("IDAT", raw.ToArray());
    Chunk("IEND", Array.Empty<byte>());
    return png.ToArray();
}
app.MapGet("/Charting/TargetChart", (HttpContext c) => With(c, null, (o, u) =>
{
    int m = int.TryParse(c.Request.Query["ResolutionMultiplier"], out var x) ? Math.Clamp(x, 1, 8) : 1;
    return StudentWith(o, "targets", "TargetId", c.Request.Query["targetId"]) == null ? Err(404, "Unknown target.") : Results.Bytes(WhitePng(850 * m, 450 * m), "image/png");
}));

// ---- blob storage, path style: /blob/{account}/{container}/{blob}?{shared access signature} ----
static IResult BlobErr(HttpContext c, int code, string err)
{
    c.Response.Headers["x-ms-error-code"] = err;
    return c.Request.Method == "HEAD" ? Results.StatusCode(code)
        : Results.Text($"<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>{err}</Code><Message>{err}</Message></Error>", "application/xml", null, code);
}
app.MapMethods("/blob/{account}/{container}/{**name}", new[] { "GET", "HEAD", "PUT" }, async (HttpContext c, string account, string container, string name) =>
{
    var (q, req, rs) = (c.Request.Query, c.Request.Headers, c.Response.Headers);
    rs["x-ms-request-id"] = Guid.NewGuid().ToString();
    rs["x-ms-version"] = req["x-ms-version"].FirstOrDefault() ?? "2019-07-07";
    rs.Date = DateTime.UtcNow.ToString("R");
    bool put = c.Request.Method == "PUT";
    if (!db.SasAllows(account, container, q["sp"], q["se"], q["sig"], put ? 'w' : 'r')) return BlobErr(c, 403, "AuthenticationFailed");
    string key = $"{account}/{container}/{name}", comp = q["comp"];
    db.Blobs.TryGetValue(key, out var blob);
    if (put)
    {
        var ms = new MemoryStream();
        // A Content-MD5 request header is not checked against the body here, whereas Azure Blob
        // Storage rejects a mismatch with 400 Md5Mismatch.
        await c.Request.Body.CopyToAsync(ms);
        if (comp == "block")
        {
            db.Blocks[key + "#" + q["blockid"]] = ms.ToArray();
            return Results.StatusCode(201);
        }
        // Only If-None-Match: * is honored on uploads, whereas Azure also checks If-Match,
        // If-Modified-Since and the other conditional headers and answers 412 when they fail.
        if (blob != null && req.IfNoneMatch == "*") return BlobErr(c, 409, "BlobAlreadyExists");
        Dictionary<string, byte[]> blocks = null;
        // Besides block and blocklist, any comp value gets 400, and a plain upload must be a block
        // blob, whereas Azure Blob Storage also serves append and page blobs and more comp
        // operations.
        if (comp == "blocklist")
        {
            blocks = new();
            var all = new MemoryStream();
            XDocument list;
            try { ms.Position = 0; list = XDocument.Load(ms); } catch (System.Xml.XmlException) { return BlobErr(c, 400, "InvalidXmlDocument"); }
            // Every element is resolved as Latest would be, uncommitted blocks first and then the
            // blob's committed ones, whereas Azure limits Committed and Uncommitted elements to
            // their own list.
            foreach (var id in list.Root!.Elements().Select(e => e.Value))
            {
                if (!db.Blocks.TryGetValue(key + "#" + id, out var b) && (blob?.Blocks == null || !blob.Blocks.TryGetValue(id, out b))) return BlobErr(c, 400, "InvalidBlockList");
                all.Write(blocks[id] = b);
            }
            foreach (var k in db.Blocks.Keys.Where(k => k.StartsWith(key + "#"))) db.Blocks.TryRemove(k, out _);
            ms = all;
        }
        else if (!string.IsNullOrEmpty(comp)) return BlobErr(c, 400, "UnsupportedQueryParameter");
        else if (req["x-ms-blob-type"] != "BlockBlob") return BlobErr(c, 400, "InvalidHeaderValue");
        blob = db.PutBlob(key, ms.ToArray(), req["x-ms-blob-content-type"].FirstOrDefault() ?? (blocks == null ? req.ContentType.FirstOrDefault() : null) ?? "application/octet-stream", blocks);
        (rs.ETag, rs.LastModified, rs["x-ms-request-server-encrypted"]) = (blob.ETag, blob.Modified.ToString("R"), "true");
        if (comp != "blocklist") rs["Content-MD5"] = blob.Md5;
        return Results.StatusCode(201);
    }
    // Reads ignore If-Match, If-None-Match and the other conditional headers, whereas Azure
    // applies them to GET and HEAD too and answers 304 or 412.
    if (blob == null) return BlobErr(c, 404, "BlobNotFound");
    (rs.ETag, rs.LastModified, rs.ContentType, rs.AcceptRanges) = (blob.ETag, blob.Modified.ToString("R"), blob.ContentType, "bytes");
    (rs["x-ms-blob-type"], rs["x-ms-lease-status"], rs["x-ms-lease-state"], rs["x-ms-server-encrypted"], rs["x-ms-creation-time"]) =
        ("BlockBlob", "unlocked", "available", "true", blob.Modified.ToString("R"));
    long len = blob.Data.Length, from = 0, to = len - 1;
    var range = Regex.Match(req["x-ms-range"].FirstOrDefault() ?? req.Range.ToString(), @"bytes=(\d+)-(\d*)");
    if (range.Success && len > 0)
    {
        from = long.Parse(range.Groups[1].Value);
        to = range.Groups[2].Value == "" ? len - 1 : Math.Min(len - 1, long.Parse(range.Groups[2].Value));
        if (from >= len) return BlobErr(c, 416, "InvalidRange");
        (c.Response.StatusCode, rs.ContentRange, rs["x-ms-blob-content-md5"]) = (206, $"bytes {from}-{to}/{len}", blob.Md5);
    }
    else rs["Content-MD5"] = blob.Md5;
    c.Response.ContentLength = Math.Max(0, to - from + 1);
    if (c.Request.Method == "GET" && len > 0) await c.Response.Body.WriteAsync(blob.Data.AsMemory((int)from, (int)(to - from + 1)));
    return Results.Empty;
});

app.Run();
