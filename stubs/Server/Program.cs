/*
 * Stand-in for the app's back-end server (not the real one): a small local ASP.NET Core server
 * that answers the calls of Helpers/ApiSync from seed.json, computing each answer from the request
 * and the data. What it changes (issued tokens, devices, instruments moved or sent, posted
 * collections, the final-code counter, handed-out and removed codes, suppliers and models created
 * on devices) is rewritten on each change to a state file, the setting "state" (--state <path>,
 * default .server-state.json in the current folder), and read back at start, so it survives a
 * restart; schedules always come from the seed. Delete the file to start from the seed again.
 * Listens on http://127.0.0.1:5080 unless --urls (or ASPNETCORE_URLS) says otherwise.
 *
 * JSON uses the app's property names (PascalCase, as the models declare them; Token uses
 * access_token/token_type/expires_at) and enum numbers. Every call except ping and login needs
 * "Authorization: Bearer <access_token>" with a token this server issued, else 401 (empty body);
 * the data is that of the token's unit. Identifier lists are "a::b".
 *   GET  /api/ping                                  IsOnline probe: 200 "pong"
 *   POST /api/login {"Username":"login@domain","Password":".."}  GetUser -> 200 User {Identifier,
 *        Name, Login, RoleIdentifier, Role, FrontCamera, Token}; bad credentials -> 200
 *        {"Token":{"access_token":"","token_type":"","expires_at":""}}
 *   GET  /api/service-orders[?identifiers=..]       GetServiceOrders -> [ServiceOrder]: without
 *        identifiers the open orders with Customer, TotalInstruments, TotalSamples; with them
 *        also CustomerSectors and Instruments
 *   GET  /api/instruments?identifiers=..            GetInstruments(token, identifiers)
 *   GET  /api/instruments?customer=..&identifiers=..&instrumentType=..
 *        GetInstruments(token, customer, identifiers, type); each filter optional -> [Instrument]
 *   POST /api/instruments/download {"Identifiers":"a::b","ServiceOrderIdentifier":"..","SectorIdentifier":".."}
 *        DownloadInstruments: puts them in that order and sector -> [Instrument]
 *   GET  /api/standards[?identifiers=..]            GetStandards -> [Standard] (InstrumentType, Bands
 *        with Measurement)
 *   GET  /api/schedules?start=yyyy-MM-dd[&end=yyyy-MM-dd]  GetSchedule -> [Schedule] ending on or
 *        after start and beginning on or before end (Customer, ContactCustomer, ServiceOrders and
 *        Standards as identifier lists)
 *   GET  /api/sync/all?deviceId=..                  GetAll -> {CompanyData (DeviceCode numbers the
 *        devices), ColorPreference, Sectors, Users, AccreditationAreas, InstrumentTypes,
 *        MeasurementUnits, Suppliers, CalibrationTypes, AditionalFields, EProcedures, Standards,
 *        NeedCalibrationFrequency}
 *   GET  /api/collections/code?instrument=..&serviceOrder=..  GetCode -> next final code as a JSON
 *        string, "000042/2025"
 *   POST /api/collections [Collection]              PostCollections -> {"Collection":[{Identifier,
 *        Code, Status}], "Supplier":[{Old, New}], "InstrumentModel":[{Old, New}]}; Status 0 OK
 *        (Code = final code) or 2 InstrumentCodeDuplicate (Code = the collection's Code)
 *   POST /api/collections/removed-codes ["code",..] SendRemoveCodes -> true
 * Instruments come with InstrumentType, InstrumentModel, Customer, OrderService, CurrentSector,
 * Supplier, CustomerSector, CollectPlace*, InstrumentBands (MeasurementUnit,
 * InstrumentBandsReferences) and Fields; lists are [] rather than null.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

// Seed dates are day offsets from today: "+3" or "-1 09:30".
var text = Regex.Replace(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), "\"([+-]\\d+)(?: (\\d\\d:\\d\\d))?\"",
    m => $"\"{DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).Add(m.Groups[2].Success ? TimeSpan.Parse(m.Groups[2].Value) : TimeSpan.Zero):yyyy-MM-ddTHH:mm:ss}\"");
var units = JsonNode.Parse(text)!["Units"]!.AsArray().Select(u => u!.AsObject()).ToList();
var statePath = builder.Configuration["state"] ?? ".server-state.json";
var state = File.Exists(statePath) ? JsonNode.Parse(File.ReadAllText(statePath)) : null;
for (int i = 0; state != null && i < units.Count; i++)
{
    var schedules = units[i]["Schedules"]!.DeepClone();
    units[i] = state["Units"]![i]!.DeepClone().AsObject();
    units[i]["Schedules"] = schedules;
}
// A token is kept as its unit's domain.
var tokens = (state?["Tokens"].Deserialize<Dictionary<string, string>>() ?? [])
    .ToDictionary(t => t.Key, t => units.First(u => Str(u["CompanyData"], "Domain") == t.Value));
var devices = state?["Devices"].Deserialize<List<string>>() ?? [];
var collections = state?["Collections"].Deserialize<Dictionary<string, JsonObject>>() ?? [];
var codes = state?["Codes"].Deserialize<Dictionary<string, string?>>() ?? [];
var removedCodes = state?["RemovedCodes"].Deserialize<List<string>>() ?? [];
var renames = state?["Renames"].Deserialize<Dictionary<string, string>>() ?? [];
var gate = new object();

// Called inside the lock after each change; the file is replaced whole, so a stop never leaves half of it.
void Save()
{
    File.WriteAllText(statePath + ".tmp", JsonSerializer.Serialize(new
    {
        Units = units,
        Tokens = tokens.ToDictionary(t => t.Key, t => Str(t.Value["CompanyData"], "Domain")),
        Devices = devices,
        Collections = collections,
        Codes = codes,
        RemovedCodes = removedCodes,
        Renames = renames
    }));
    File.Move(statePath + ".tmp", statePath, true);
}

app.Use(async (c, next) =>
{
    var path = c.Request.Path.Value;
    var auth = c.Request.Headers.Authorization.ToString();
    if (path != "/api/ping" && path != "/api/login")
    {
        lock (gate)
        {
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth[7..].Trim(), out var tokenUnit))
            {
                c.Response.StatusCode = 401;
                return;
            }
            c.Items["unit"] = tokenUnit;
        }
    }
    await next();
});

app.MapGet("/api/ping", () => "pong");

app.MapPost("/api/login", (JsonObject body) =>
{
    var parts = (Str(body, "Username") ?? "").Trim().Split('@');
    lock (gate)
    {
        var unit = parts.Length != 2 ? null : units.FirstOrDefault(u => string.Equals(Str(u["CompanyData"], "Domain"), parts[1], StringComparison.OrdinalIgnoreCase));
        var user = unit == null ? null : Items(unit, "Users").FirstOrDefault(u => string.Equals(Str(u, "Login"), parts[0], StringComparison.OrdinalIgnoreCase) && Str(u, "Password") == Str(body, "Password"));
        if (user == null)
            return new JsonObject { ["Token"] = new JsonObject { ["access_token"] = "", ["token_type"] = "", ["expires_at"] = "" } };
        var access = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        tokens[access] = unit!;
        Save();
        var answer = User(unit!, user);
        answer["Token"] = new JsonObject { ["access_token"] = access, ["token_type"] = "Bearer", ["expires_at"] = DateTime.UtcNow.AddYears(1).ToString("yyyy-MM-ddTHH:mm:ssZ") };
        return answer;
    }
});

app.MapGet("/api/service-orders", (HttpContext c, string? identifiers) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    var ids = Ids(identifiers);
    lock (gate)
        return Arr(Items(unit, "ServiceOrders").Where(so => ids == null ? Str(so, "IsFinalized") != "true" : ids.Contains(Id(so)))
            .Select(so => Order(unit, so, ids != null)));
});

app.MapGet("/api/instruments", (HttpContext c, string? identifiers, string? customer, string? instrumentType) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    var ids = Ids(identifiers);
    lock (gate)
        return Arr(Items(unit, "Instruments").Where(i => (ids == null || ids.Contains(Id(i)))
            && (string.IsNullOrEmpty(customer) || Str(i, "CustomerIdentifier") == customer)
            && (string.IsNullOrEmpty(instrumentType) || Str(i, "InstrumentTypeIdentifier") == instrumentType))
            .Select(i => Instrument(unit, i)));
});

app.MapPost("/api/instruments/download", (HttpContext c, JsonObject body) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    var ids = Ids(Str(body, "Identifiers")) ?? [];
    lock (gate)
    {
        var list = Items(unit, "Instruments").Where(i => ids.Contains(Id(i))).ToList();
        foreach (var i in list)
        {
            if (Str(body, "ServiceOrderIdentifier") is { Length: > 0 } so)
                i["ServiceOrderIdentifier"] = so;
            if (Str(body, "SectorIdentifier") is { Length: > 0 } sector)
                i["CurrentSectorIdentifier"] = sector;
        }
        Save();
        return Arr(list.Select(i => Instrument(unit, i)));
    }
});

app.MapGet("/api/standards", (HttpContext c, string? identifiers) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    var ids = Ids(identifiers);
    lock (gate)
        return Arr(Items(unit, "Standards").Where(s => ids == null || ids.Contains(Id(s))).Select(s => Standard(unit, s)));
});

app.MapGet("/api/schedules", (HttpContext c, DateTime start, DateTime? end) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    lock (gate)
        return Arr(Items(unit, "Schedules")
            .Where(s => DateTime.Parse(Str(s, "EndDate")!).Date >= start.Date && (end == null || DateTime.Parse(Str(s, "BeginDate")!).Date <= end.Value.Date))
            .Select(s =>
            {
                var o = Copy(s);
                Link(o, "Customer", unit, "Customers");
                Link(o, "ContactCustomer", unit, "ContactCustomers");
                o["ServiceOrders"] ??= new JsonArray();
                o["Standards"] ??= new JsonArray();
                return o;
            }));
});

app.MapGet("/api/sync/all", (HttpContext c, string? deviceId) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    lock (gate)
    {
        var company = Copy(unit["CompanyData"]!);
        if (!string.IsNullOrEmpty(deviceId))
        {
            if (!devices.Contains(deviceId))
            {
                devices.Add(deviceId);
                Save();
            }
            company["DeviceCode"] = devices.IndexOf(deviceId) + 1;
        }
        return new JsonObject
        {
            ["CompanyData"] = company,
            ["ColorPreference"] = unit["ColorPreference"]!.DeepClone(),
            ["Sectors"] = Arr(Items(unit, "Sectors").Select(Copy)),
            ["Users"] = Arr(Items(unit, "Users").Select(u => User(unit, u))),
            ["AccreditationAreas"] = Arr(Items(unit, "AccreditationAreas").Select(Copy)),
            ["InstrumentTypes"] = Arr(Items(unit, "InstrumentTypes").Select(Copy)),
            ["MeasurementUnits"] = Arr(Items(unit, "MeasurementUnits").Select(m => Link(Copy(m), "PhysicalQuantity", unit, "PhysicalQuantities"))),
            ["Suppliers"] = Arr(Items(unit, "Suppliers").Select(Copy)),
            ["CalibrationTypes"] = Arr(Items(unit, "CalibrationTypes").Select(Copy)),
            ["AditionalFields"] = Arr(Items(unit, "AditionalFields").Select(Copy)),
            ["EProcedures"] = Arr(Items(unit, "EProcedures").Select(r =>
            {
                var o = Copy(r);
                foreach (var t in Items(o, "Tables"))
                {
                    Link(t, "CalibrationType", unit, "CalibrationTypes");
                    Link(t, "MeasurementUnit", unit, "MeasurementUnits");
                    Link(t, "PhysicalQuantity", unit, "PhysicalQuantities");
                }
                return o;
            })),
            ["Standards"] = Arr(Items(unit, "Standards").Select(s => Standard(unit, s))),
            ["NeedCalibrationFrequency"] = unit["NeedCalibrationFrequency"]?.DeepClone()
        };
    }
});

app.MapGet("/api/collections/code", (HttpContext c, string? instrument, string? serviceOrder) =>
{
    lock (gate)
    {
        var code = NextCode((JsonObject)c.Items["unit"]!);
        codes[code] = instrument;
        Save();
        return Results.Json(code);
    }
});

app.MapPost("/api/collections", (HttpContext c, JsonArray body) =>
{
    var unit = (JsonObject)c.Items["unit"]!;
    var answers = new JsonArray();
    var suppliers = new JsonArray();
    var models = new JsonArray();
    lock (gate)
    {
        // A supplier or model the server does not know was created on the device: it is stored under
        // a server identifier (the same one if it comes again) and the rename is reported.
        string Rename(JsonObject item, JsonArray store, JsonArray reported)
        {
            if (!renames.TryGetValue(Id(item)!, out var id))
            {
                renames[Id(item)!] = id = Guid.NewGuid().ToString();
                var stored = Copy(item);
                stored["Identifier"] = id;
                stored["IsChanged"] = false;
                store.Add(stored);
            }
            if (!reported.Any(r => Str(r, "Old") == Id(item)))
                reported.Add(new JsonObject { ["Old"] = Id(item), ["New"] = id });
            return id;
        }
        foreach (var collection in body.Select(n => n!.AsObject()))
        {
            var instrument = collection["Instrument"] as JsonObject ?? new JsonObject();
            if (instrument["Supplier"] is JsonObject supplier && Find(unit, "Suppliers", Id(supplier)) == null)
                instrument["SupplierIdentifier"] = Rename(supplier, unit["Suppliers"]!.AsArray(), suppliers);
            var type = Find(unit, "InstrumentTypes", Str(instrument, "InstrumentTypeIdentifier"));
            if (instrument["InstrumentModel"] is JsonObject model && type != null && Find(type, "InstrumentModels", Id(model)) == null)
                instrument["InstrumentModelIdentifier"] = Rename(model, type["InstrumentModels"]!.AsArray(), models);
            // An instrument created on the device may not take a code that another instrument of the customer has.
            var known = Find(unit, "Instruments", Id(instrument));
            if (known == null && Items(unit, "Instruments").Any(i => Str(i, "CustomerIdentifier") == Str(instrument, "CustomerIdentifier")
                && string.Equals(Str(i, "Code")?.Trim(), Str(instrument, "Code")?.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                answers.Add(new JsonObject { ["Identifier"] = Id(collection), ["Code"] = Str(collection, "Code"), ["Status"] = 2 });
                continue;
            }
            var record = new JsonObject(instrument.Where(p => p.Value is not JsonObject).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));
            var list = unit["Instruments"]!.AsArray();
            if (known != null)
                list[list.IndexOf(known)] = record;
            else
                list.Add(record);
            // A collection sent again keeps its final code; otherwise it uses the unused one GetCode handed out, or the next.
            var finalCode = collections.TryGetValue(Id(collection) ?? "", out var before) ? Str(before, "FinalCode") : null;
            finalCode ??= Str(collection, "FinalCode") is { Length: > 0 } given && codes.Remove(given) ? given : NextCode(unit);
            collection["FinalCode"] = finalCode;
            collections[Id(collection) ?? ""] = collection;
            answers.Add(new JsonObject { ["Identifier"] = Id(collection), ["Code"] = finalCode, ["Status"] = 0 });
        }
        Save();
        return new JsonObject { ["Collection"] = answers, ["Supplier"] = suppliers, ["InstrumentModel"] = models };
    }
});

app.MapPost("/api/collections/removed-codes", (JsonArray body) =>
{
    lock (gate)
    {
        removedCodes.AddRange(body.Select(n => n?.ToString() ?? ""));
        Save();
    }
    return true;
});

app.Run();

static string? Str(JsonNode? o, string key) => o?[key] is JsonValue v ? (v.TryGetValue(out string? s) ? s : v.ToJsonString()) : null;
static string? Id(JsonNode? o) => Str(o, "Identifier");
static string[]? Ids(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Split("::", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
static IEnumerable<JsonObject> Items(JsonObject o, string key) => ((o[key] ??= new JsonArray()) as JsonArray)!.Select(n => n!.AsObject());
static JsonObject? Find(JsonObject o, string key, string? id) => id == null ? null : Items(o, key).FirstOrDefault(o => Id(o) == id);
static JsonObject Copy(JsonNode o) => o.DeepClone().AsObject();
static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());

// Nests the record that o's "<name>Identifier" (or idKey) names, with its plain values only.
static JsonObject Link(JsonObject o, string name, JsonObject unit, string list, string? idKey = null)
{
    var found = Find(unit, list, Str(o, idKey ?? name + "Identifier"));
    o[name] = found == null ? null : new JsonObject(found.Where(p => p.Value is not JsonArray and not JsonObject).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));
    return o;
}

static JsonObject User(JsonObject unit, JsonObject user)
{
    var o = Copy(user);
    o.Remove("Password");
    return Link(o, "Role", unit, "Roles");
}

static JsonObject Instrument(JsonObject unit, JsonObject instrument)
{
    var o = Copy(instrument);
    Link(o, "InstrumentType", unit, "InstrumentTypes");
    var model = Items(unit, "InstrumentTypes").SelectMany(t => Items(t, "InstrumentModels")).FirstOrDefault(m => Id(m) == Str(o, "InstrumentModelIdentifier"));
    o["InstrumentModel"] = model == null ? null : Copy(model);
    Link(o, "Customer", unit, "Customers");
    Link(o, "OrderService", unit, "ServiceOrders", "ServiceOrderIdentifier");
    Link(o, "CurrentSector", unit, "Sectors");
    Link(o, "Supplier", unit, "Suppliers");
    Link(o, "CustomerSector", unit, "CustomerSectors");
    Link(o, "CollectPlaceNeighborhood", unit, "Neighborhoods");
    Link(o, "CollectPlaceCity", unit, "Cities");
    Link(o, "CollectPlaceState", unit, "States");
    foreach (var band in Items(o, "InstrumentBands"))
    {
        band["InstrumentIdentifier"] = Id(o);
        Link(band, "MeasurementUnit", unit, "MeasurementUnits");
        foreach (var reference in Items(band, "InstrumentBandsReferences"))
            reference["InstrumentBandIdentifier"] = Id(band);
    }
    foreach (var field in Items(o, "Fields"))
        field["FkIdentifier"] = Id(o);
    return o;
}

static JsonObject Order(JsonObject unit, JsonObject order, bool detail)
{
    var o = Link(Copy(order), "Customer", unit, "Customers");
    var instruments = Items(unit, "Instruments").Where(i => Str(i, "ServiceOrderIdentifier") == Id(order)).ToList();
    o["TotalInstruments"] = instruments.Count(i => Str(i, "IsSample") != "true");
    o["TotalSamples"] = instruments.Count(i => Str(i, "IsSample") == "true");
    if (detail)
    {
        o["CustomerSectors"] = Arr(Items(unit, "CustomerSectors").Where(cs => Str(cs, "CustomerId") == Str(o["Customer"], "Id")).Select(Copy));
        o["Instruments"] = Arr(instruments.Select(i => Instrument(unit, i)));
    }
    return o;
}

static JsonObject Standard(JsonObject unit, JsonObject standard)
{
    var o = Link(Copy(standard), "InstrumentType", unit, "InstrumentTypes");
    foreach (var band in Items(o, "Bands"))
    {
        band["StandardIdentifier"] = Id(o);
        Link(band, "Measurement", unit, "MeasurementUnits");
    }
    return o;
}

// The unit's next final code, for example "000042/2025".
static string NextCode(JsonObject unit)
{
    var number = (int)unit["LastFinalCode"]! + 1;
    unit["LastFinalCode"] = number;
    return $"{number:000000}/{DateTime.Today:yyyy}";
}
