// Stand-in for the back end, written for local runs: the in-memory store (seed, tokens, uploaded commands, blobs).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace QuadeVio.Catalyst.Server;

public record Blob(byte[] Data, string ContentType, DateTime Modified, string ETag, string Md5, Dictionary<string, byte[]> Blocks);

public class Store
{
    public static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };
    public static readonly string[] OrgLists = { "promptschedulecodes", "promptcodes", "formentryparameters", "formentries", "conditions", "soapnotetemplates", "forms" };
    public static readonly string[] StudentLists = { "targets", "targetnotes", "steps", "behaviorantecedents", "sessiongroups", "sessiongroupassignments",
        "intervalschedules", "reminders", "notes", "behaviors", "behaviorlocations", "behaviorconsequences", "promptcodes", "functionalanalysis",
        "functionalanalysissessions", "preferenceassessments", "preferenceitems", "teachingsessions", "soapnoteresponseanswers", "documents" };
    public static readonly string[] TrialLists = { "DTTData", "DurationData", "EchoicData", "FluencyData", "TaskAnalysisData", "ToiletData", "AnecdotalData", "QuantityData", "PreferenceItemData" };
    static readonly string[] OtherLists = { "soapnoteresponses", "formresponses", "formresponseanswers" };
    public const int AccessLifetime = 3600, RefreshLifetime = 30 * 24 * 3600;

    public readonly JsonObject Seed;
    public readonly List<JsonObject> Orgs;
    public readonly ConcurrentDictionary<string, Blob> Blobs = new();
    public readonly ConcurrentDictionary<string, byte[]> Blocks = new();
    readonly ConcurrentDictionary<string, (string Org, string User, string Redirect, DateTime Exp)> codes = new();
    readonly HashSet<string> seen = new();
    readonly byte[] key;

    public Store(string path)
    {
        Seed = JsonNode.Parse(File.ReadAllText(path), CaseInsensitive, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
        key = Encoding.UTF8.GetBytes(S(Seed["SigningKey"]) ?? "local-stand-in-signing-key");
        // Rows left out of the seed get the defaults: not deleted, last changed long ago, changed (for ?updated=) at start.
        long t = DateTime.UtcNow.Ticks;
        void Row(JsonObject r, string k, string id) { r[k] ??= id; r["IsDeleted"] ??= false; r["DateLastUpdated"] ??= "2024-01-01T00:00:00Z"; r["_t"] ??= t; }
        Orgs = Rows(Seed, "Organizations").ToList();
        foreach (var org in Orgs)
        {
            string oid = S(org["OrganizationId"]);
            foreach (var r in OrgLists.SelectMany(n => Rows(org, n))) Row(r, "OrganizationId", oid);
            foreach (var u in Rows(org, "Users")) Row(u, "OrganizationId", oid);
            foreach (var s in Rows(org, "Students"))
            {
                Defaults(s, Seed["StudentDefaults"]);
                Row(s, "OrganizationId", oid);
                foreach (var n in StudentLists.Concat(TrialLists).Concat(OtherLists))
                    foreach (var r in Rows(s, n))
                    {
                        if (n == "targets") { Defaults(r, Seed["TargetDefaults"]); r["OrganizationId"] ??= oid; }
                        Row(r, "StudentCaseId", S(s["StudentCaseId"]));
                    }
                foreach (var doc in Rows(s, "documents").Where(d => d["_Content"] != null))
                    PutBlob($"{Account(org)}/documents/{DocBlobName(doc)}", Encoding.UTF8.GetBytes(S(doc["_Content"])), "text/plain", null);
            }
        }
    }

    // ---- JSON helpers ----
    public static string S(JsonNode n) => n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
    public static bool Eq(string a, string b) =>
        Guid.TryParse(a, out var x) && Guid.TryParse(b, out var y) ? x == y : string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    public static IEnumerable<JsonObject> Rows(JsonObject o, string n) => (o?[n] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    public static JsonArray Arr(JsonObject o, string n) => o[n] as JsonArray ?? (JsonArray)(o[n] = new JsonArray(CaseInsensitive));
    public static JsonObject Find(IEnumerable<JsonObject> rows, string k, string id) => rows.FirstOrDefault(r => Eq(S(r[k]), id));
    public static bool Active(JsonObject u) => (bool?)u["Active"] != false && (bool?)u["IsDeleted"] != true;
    public static string Hash(params string[] parts) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|", parts)))).ToString();
    public static string Account(JsonObject org) => Guid.Parse(S(org["OrganizationId"])).ToString("N");
    public static string DocBlobName(JsonObject doc) => Guid.Parse(S(doc["DocumentId"])).ToString("N") + Path.GetExtension(S(doc["Name"]) ?? "");

    static void Defaults(JsonObject o, JsonNode d)
    {
        if (d is JsonObject dd) foreach (var kv in dd) if (!o.ContainsKey(kv.Key)) o[kv.Key] = kv.Value?.DeepClone();
    }

    // Copy of an entity for a response: no lists, no server-side fields (leading '_'), no password.
    public static JsonObject Out(JsonObject o)
    {
        var r = new JsonObject(CaseInsensitive);
        foreach (var kv in o)
            if (!kv.Key.StartsWith('_') && kv.Key != "Password" && kv.Value is not JsonArray && kv.Value is not JsonObject) r[kv.Key] = kv.Value?.DeepClone();
        return r;
    }

    // Rows changed at or after the given UTC ticks (0 = all).
    public static JsonArray List(JsonObject owner, string n, long since, Func<JsonObject, bool> where = null) =>
        new(Rows(owner, n).Where(r => ((long?)r["_t"] ?? 0) >= since && (where == null || where(r))).Select(r => (JsonNode)Out(r)).ToArray());

    // ---- lookups ----
    public JsonObject Org(string id) => Find(Orgs, "OrganizationId", id);
    public static JsonObject User(JsonObject org, string id) => Find(Rows(org, "Users"), "PortalUserId", id);
    public static JsonObject Student(JsonObject org, string id) => Find(Rows(org, "Students"), "StudentCaseId", id);
    public static JsonObject StudentWith(JsonObject org, string n, string k, string id) => Rows(org, "Students").FirstOrDefault(s => Find(Rows(s, n), k, id) != null);
    static JsonObject ByTarget(JsonObject org, JsonObject c) => StudentWith(org, "targets", "TargetId", S(c["TargetId"]));

    public static IEnumerable<JsonObject> Accessible(JsonObject org, JsonObject user)
    {
        var ids = user["Students"] as JsonArray;
        return Rows(org, "Students").Where(s => (bool?)s["IsDeleted"] != true && (ids == null || ids.Any(i => Eq(S(i), S(s["StudentCaseId"])))));
    }
    public static bool CanSee(JsonObject org, JsonObject user, string sc) =>
        (bool?)user["CanViewAllStudents"] == true || Accessible(org, user).Any(s => Eq(S(s["StudentCaseId"]), sc));

    public static JsonObject Device(JsonObject org, string id)
    {
        var d = Find(Rows(org, "_devices"), "DeviceId", id);
        if (d == null) Arr(org, "_devices").Add(d = new JsonObject(CaseInsensitive) { ["DeviceId"] = id });
        return d;
    }

    // ---- sign-in and tokens ----
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static byte[] UnB64(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
    }
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    string Jwt(string use, JsonObject org, JsonObject user, int life, string aud)
    {
        var p = new JsonObject
        {
            ["iss"] = "catalyst-local-stand-in", ["aud"] = aud, ["sub"] = S(user["PortalUserId"]), ["organization_id"] = S(org["OrganizationId"]),
            ["organization"] = S(org["UsernamePrefix"]), ["login_id"] = S(user["LoginId"]), ["name"] = $"{S(user["FirstName"])} {S(user["LastName"])}",
            ["token_use"] = use, ["iat"] = Now, ["nbf"] = Now, ["exp"] = Now + life, ["jti"] = Guid.NewGuid().ToString("N"),
        };
        string hp = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(p.ToJsonString()));
        return hp + "." + B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(hp)));
    }

    // Claims of a token signed here, of the given use and not expired; null otherwise.
    public JsonObject ReadToken(string t, string use)
    {
        try
        {
            var p = t.Split('.');
            if (p.Length != 3 || !CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(p[0] + "." + p[1])), UnB64(p[2]))) return null;
            var c = JsonNode.Parse(UnB64(p[1]), CaseInsensitive).AsObject();
            return S(c["token_use"]) == use && (long)c["exp"] > Now ? c : null;
        }
        catch { return null; }
    }

    public (JsonObject Org, JsonObject User) FindLogin(string name, string password)
    {
        foreach (var org in Orgs)
            foreach (var u in Rows(org, "Users"))
            {
                string login = S(u["LoginId"]);
                bool named = string.Equals(name, login, StringComparison.OrdinalIgnoreCase) || string.Equals(name, S(org["UsernamePrefix"]) + "." + login, StringComparison.OrdinalIgnoreCase);
                if (named && S(u["Password"]) == password && Active(u)) return (org, u);
            }
        return default;
    }

    public string NewCode(JsonObject org, JsonObject user, string redirect)
    {
        string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        codes[code] = (S(org["OrganizationId"]), S(user["PortalUserId"]), redirect, DateTime.UtcNow.AddMinutes(5));
        return code;
    }

    // Token response for a one-time code (grant_type=authorization_code) or a refresh token; null when refused.
    public JsonObject Grant(string type, string value, string redirect)
    {
        string orgId, userId;
        if (type == "authorization_code")
        {
            if (value == null || !codes.TryRemove(value, out var c) || c.Exp < DateTime.UtcNow || (!string.IsNullOrEmpty(redirect) && redirect != c.Redirect)) return null;
            (orgId, userId) = (c.Org, c.User);
        }
        else if (type == "refresh_token")
        {
            var claims = value == null ? null : ReadToken(value, "refresh");
            if (claims == null) return null;
            (orgId, userId) = (S(claims["organization_id"]), S(claims["sub"]));
        }
        else return null;
        lock (this)
        {
            var org = Org(orgId); var user = org == null ? null : User(org, userId);
            if (user == null || !Active(user)) return null;
            return new JsonObject
            {
                ["access_token"] = Jwt("access", org, user, AccessLifetime, "DeviceService"), ["id_token"] = Jwt("id", org, user, AccessLifetime, "catalyst"),
                ["refresh_token"] = Jwt("refresh", org, user, RefreshLifetime, "refresh"), ["expires_in"] = AccessLifetime, ["token_type"] = "Bearer",
                ["scope"] = "openid profile DeviceService offline_access",
            };
        }
    }

    // ---- blob storage (shared access signatures and blobs) ----
    string SasSig(string account, string container, string sp, string se) =>
        Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes($"{account}/{container}|{sp}|{se}"))).ToLowerInvariant();

    /// <summary>
    /// The URL has the shape of an Azure Storage container SAS (sv, sr=c, sp, se, sig), but sig
    /// here is a lowercase hex HMAC-SHA256 of "account/container|sp|se" under this store's signing
    /// key. Azure instead signs a longer string-to-sign with the account key and Base64-encodes the
    /// result, so only SasAllows in this store accepts these signatures.
    /// </summary>
    public JsonObject Sas(string baseUrl, JsonObject org, string container, string studentId)
    {
        var exp = DateTime.UtcNow.AddHours(8);
        string account = Account(org), se = exp.ToString("yyyy-MM-ddTHH:mm:ssZ"), sp = "racwdl";
        return new JsonObject
        {
            ["StudentId"] = studentId, ["ExpirationDate"] = exp,
            ["SharedAccessSignature"] = $"{baseUrl}/blob/{account}/{container}?sv=2019-07-07&sr=c&sp={sp}&se={Uri.EscapeDataString(se)}&sig={SasSig(account, container, sp, se)}",
        };
    }

    /// <summary>
    /// Azure Storage also validates the signed version, the resource type and any start time. This
    /// stub checks only that sp holds the requested permission letter, that se parses to a time
    /// still in the future, and that sig matches the recomputed hex HMAC, so a token with sp
    /// "racwdl" passes for 'r', 'w' and 'd' alike.
    /// </summary>
    public bool SasAllows(string account, string container, string sp, string se, string sig, char perm) =>
        sp != null && se != null && sp.Contains(perm) && DateTime.TryParse(se, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var exp)
        && exp > DateTime.UtcNow && sig == SasSig(account, container, sp, se);

    public Blob PutBlob(string k, byte[] data, string type, Dictionary<string, byte[]> blocks)
    {
        var now = DateTime.UtcNow;
        return Blobs[k] = new Blob(data, type, now, $"\"0x{now.Ticks:X}\"", Convert.ToBase64String(MD5.HashData(data)), blocks);
    }

    // ---- uploaded commands ----
    // Keeps each new command (by device, type and text) and applies the kinds the app downloads again; returns the count kept.
    public int Upload(JsonObject org, JsonArray items)
    {
        int n = 0;
        foreach (var item in items.OfType<JsonObject>())
        {
            string type = S(item["CommandType"]), text = S(item["CommandText"]);
            if (!seen.Add(Hash(S(item["DeviceId"]), type, text))) continue;
            JsonObject cmd = null;
            try { cmd = JsonNode.Parse(text ?? "", CaseInsensitive) as JsonObject; } catch (JsonException) { }
            bool applied = cmd != null && Apply(org, type, cmd);
            Arr(org, "_commands").Add(new JsonObject
            {
                ["ReceivedUtc"] = DateTime.UtcNow, ["UserId"] = item["UserId"]?.DeepClone(), ["DeviceId"] = item["DeviceId"]?.DeepClone(), ["CommandType"] = type,
                ["CommandText"] = text, ["CreatedDate"] = (item["CreatedDate"] ?? item["TimeStamp"])?.DeepClone(), ["Applied"] = applied,
            });
            n++;
        }
        return n;
    }

    static JsonObject Pick(JsonObject src, params string[] f) => Pick(src, new JsonObject(CaseInsensitive), f);
    static JsonObject Pick(JsonObject src, JsonObject dst, params string[] f)
    {
        foreach (var spec in f)
        {
            var p = spec.Split('=');
            if (src.ContainsKey(p[^1])) dst[p[0]] = src[p[^1]]?.DeepClone();
        }
        return dst;
    }

    // Adds the row to the student's list or merges it into the row with the same key.
    static bool Put(JsonObject s, string list, string k, JsonObject row, bool create = true)
    {
        if (s == null || row[k] == null) return false;
        var old = Find(Rows(s, list), k, S(row[k]));
        if (old == null)
        {
            if (!create) return false;
            Arr(s, list).Add(old = new JsonObject(CaseInsensitive) { ["StudentCaseId"] = S(s["StudentCaseId"]), ["IsDeleted"] = false });
        }
        foreach (var kv in row.ToList()) old[kv.Key] = kv.Value?.DeepClone();
        old["DateLastUpdated"] = DateTime.UtcNow;
        old["_t"] = DateTime.UtcNow.Ticks;
        return true;
    }

    static bool Answers(JsonObject s, string list, JsonObject c, JsonNode stamp)
    {
        if (s == null || c["FormResponseAnswers"] is not JsonArray answers) return s != null;
        string id = S(c["FormResponseId"]);
        Arr(s, list).RemoveAll(r => Eq(S(r?["FormResponseId"]), id));
        foreach (var a in answers.OfType<JsonObject>())
            Put(s, list, "FormResponseAnswerId", Pick(a, new JsonObject(CaseInsensitive) { ["ResponseTimeStampUtc"] = stamp?.DeepClone() }, "FormResponseAnswerId", "FormResponseId", "FormEntryId", "Answer"));
        return true;
    }

    static readonly string[] TrialCommon = { "TargetDataId=DataId", "TargetId", "TherapistId", "LocationId", "SessionKind", "TimeStampUtc", "TimeStampOffset" };
    static bool Trial(JsonObject org, JsonObject c, string list, params string[] f) =>
        Put(ByTarget(org, c), list, "TargetDataId", Pick(c, TrialCommon.Concat(f).ToArray()));

    bool Apply(JsonObject org, string type, JsonObject c)
    {
        JsonObject s;
        switch (type?.ToLowerInvariant())
        {
            case "recordaccuracy": return Trial(org, c, "DTTData", "IndependentResponse", "PromptCodeId", "PromptCodeAbbrev=Abbreviation");
            case "recordduration": return Trial(org, c, "DurationData", "DurationInSeconds");
            case "recordtargetfluency": return Trial(org, c, "FluencyData", "DurationInSeconds", "Count");
            case "recordquantity": return Trial(org, c, "QuantityData", "Quantity");
            case "recordechoic": return Trial(org, c, "EchoicData", "Volume", "Articulation", "Intonation", "Speed", "Rhythm");
            case "recordanecdote": return Trial(org, c, "AnecdotalData", "Text");
            case "recordtoiletevent": return Trial(org, c, "ToiletData", "PromptCodeId", "Abbreviation", "BmOn", "BmOff", "UriOn", "UriOff", "NoVoid", "Duration");
            case "updateanecdote": return Put(ByTarget(org, c), "AnecdotalData", "TargetDataId", Pick(c, "TargetDataId", "Text"), false);
            case "recordtadata":
                s = ByTarget(org, c);
                foreach (var step in (c["Steps"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                    Put(s, "TaskAnalysisData", "DataId", Pick(step, Pick(c, "TargetId", "TherapistId", "LocationId", "TimeStampUtc", "TimeStampOffset", "TrialId=TAId"),
                        "DataId", "StepId", "Correct", "Abbreviation", "PromptCodeId"));
                return s != null;
            case "undotargetdata":
                s = ByTarget(org, c);
                string dataId = S(c["DataId"]);
                foreach (var n in TrialLists) (s?[n] as JsonArray)?.RemoveAll(r => Eq(S(r?["TargetDataId"] ?? r?["DataId"]), dataId));
                return s != null;
            case "recordassessmenttask":
                return Put(StudentWith(org, "preferenceassessments", "PreferenceId", S(c["PreferenceId"])), "PreferenceItemData", "PreferenceItemDataId",
                    Pick(c, "PreferenceItemDataId", "PreferenceItemId", "PreferenceId", "SessionId", "SessionIndex", "ItemName=PreferenceItemName", "Measurement", "Value", "Duration", "TimeStampUtc", "TimeStampOffset"));
            case "completeassessmenttasks":
                s = StudentWith(org, "preferenceassessments", "PreferenceId", S(c["PreferenceId"]));
                foreach (var r in Rows(s, "PreferenceItemData").Where(r => Eq(S(r["SessionId"]), S(c["SessionId"]))).ToList())
                    Put(s, "PreferenceItemData", "PreferenceItemDataId", new JsonObject { ["PreferenceItemDataId"] = S(r["PreferenceItemDataId"]), ["IsComplete"] = true });
                return s != null;
            case "addnote":
                return Put(Student(org, S(c["StudentCaseId"])), "notes", "NoteId", Pick(c, "NoteId", "StudentCaseId", "TherapistId", "TherapistName", "Title", "Body", "TimeStampUtc", "TimeStampOffset"));
            case "addtargetnote":
                return Put(ByTarget(org, c), "targetnotes", "TargetNoteId", Pick(c, "TargetNoteId", "TargetId", "PortalUserId=TherapistId", "Text", "TimeStampUtc", "TimeStampOffset", "LocationId"));
            case "startteachingsession":
                return Put(Student(org, S(c["StudentCaseId"])), "teachingsessions", "TeachingSessionId", Pick(c, "TeachingSessionId", "PortalUserId", "StudentCaseId", "StartDateTimeUTC"));
            case "stopteachingsession":
                return Put(Student(org, S(c["StudentCaseId"])), "teachingsessions", "TeachingSessionId", Pick(c, "TeachingSessionId", "EndDateTimeUTC"));
            case "recordsoapnoteresponse":
                s = Student(org, S(c["StudentCaseId"]));
                return Put(s, "soapnoteresponses", "SoapNoteResponseId", Pick(c, "SoapNoteResponseId", "SoapNoteTemplateId", "OrganizationId", "FormId", "StudentCaseId",
                    "PortalUserId", "FormResponseId", "TherapistName", "ResponseTimeStampUtc", "WasEnteredOnPortal")) && Answers(s, "soapnoteresponseanswers", c, c["ResponseTimeStampUtc"]);
            case "recordformresponse":
            case "insertformresponse":
                s = Student(org, S(c["StudentCaseId"]));
                return Put(s, "formresponses", "FormResponseId", Pick(c, new JsonObject(CaseInsensitive) { ["WasEnteredOnPortal"] = false }, "FormResponseId", "FormId", "StudentCaseId",
                    "TherapistId", "ResponseTimeStampUtc", "ResponseTimeStampOffset")) && Answers(s, "formresponseanswers", c, c["ResponseTimeStampUtc"]);
            case "insertformresponseanswers":
                s = StudentWith(org, "formresponses", "FormResponseId", S(c["FormResponseId"]));
                var stamp = Find(Rows(s, "formresponses"), "FormResponseId", S(c["FormResponseId"]))?["ResponseTimeStampUtc"];
                return Put(s, "formresponseanswers", "FormResponseAnswerId",
                    Pick(c, new JsonObject(CaseInsensitive) { ["ResponseTimeStampUtc"] = stamp?.DeepClone() }, "FormResponseAnswerId", "FormResponseId", "FormEntryId", "Answer"));
            case "completefasession":
                return Put(StudentWith(org, "functionalanalysissessions", "OrderedSessionId", S(c["OrderedSessionId"])), "functionalanalysissessions", "OrderedSessionId",
                    Pick(c, "OrderedSessionId", "Identifier", "DateCompleted"), false);
            case "savefanote":
                return Put(StudentWith(org, "functionalanalysissessions", "OrderedSessionId", S(c["SessionId"])), "functionalanalysissessions", "OrderedSessionId",
                    Pick(c, "OrderedSessionId=SessionId", "Note"), false);
            default: return false;
        }
    }
}
