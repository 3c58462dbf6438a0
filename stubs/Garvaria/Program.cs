// Small working replacement of the Garvaria work-order web service that Settings.Garvaria points
// at. It answers the routes that src/RESTService.cs builds, <base>/<name>.svc/, in RESTResponse's
// envelope, and keeps the records in memory, starting from seed.json beside it.
// Start: dotnet run --project stubs/Garvaria -- --urls http://127.0.0.1:5080
using System.Text.Json.Nodes;

WebApplication app = WebApplication.CreateBuilder(args).Build();

JsonObject seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
Dictionary<string, List<JsonObject>> store = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
foreach (KeyValuePair<string, JsonNode> collection in seed)
{
    store[collection.Key] = collection.Value.AsArray().Select(record => record.DeepClone().AsObject()).ToList();
}

List<JsonObject> Records(string name)
{
    if (!store.TryGetValue(name, out List<JsonObject> records))
    {
        store[name] = records = new List<JsonObject>();
    }
    return records;
}

int NextID(string name) => Records(name).Select(record => (int?)record["ID"] ?? 0).DefaultIfEmpty(0).Max() + 1;

JsonObject Find(string name, int id) => Records(name).FirstOrDefault(record => (int?)record["ID"] == id);

IResult Answer(JsonNode data, string errorMessage = null)
{
    int count = data is JsonArray array ? array.Count : data == null ? 0 : 1;
    JsonObject envelope = new JsonObject
    {
        ["meta"] = new JsonObject { ["success"] = errorMessage == null, ["numResults"] = count, ["errorMessage"] = errorMessage },
        ["data"] = data?.DeepClone(),
    };
    return Results.Content(envelope.ToJsonString(), "application/json");
}

IResult List(IEnumerable<JsonObject> records) => Answer(new JsonArray(records.Select(record => (JsonNode)record.DeepClone()).ToArray()));

async Task<JsonObject> Body(HttpRequest request)
{
    using StreamReader reader = new StreamReader(request.Body);
    return JsonNode.Parse(await reader.ReadToEndAsync()).AsObject();
}

object gate = new object();

app.MapGet("/{name}.svc", (string name) =>
{
    lock (gate) return List(Records(name));
});

app.MapGet("/equipments.svc/search/{*text}", (string text) =>
{
    text ??= string.Empty;
    lock (gate) return List(Records("equipments").Where(record => ((string)record["SerialNumber"] ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase)));
});

app.MapGet("/inspections.svc/create/{templateID:int}/{workorderID:int}/{userID:int}", (int templateID, int workorderID, int userID) =>
{
    lock (gate)
    {
        if (Find("templates", templateID) == null)
            return Answer(null, $"No template with ID {templateID}");
        if (Find("workorders", workorderID) == null)
            return Answer(null, $"No work order with ID {workorderID}");
        JsonObject inspection = new JsonObject { ["ID"] = NextID("inspections"), ["TemplateID"] = templateID, ["WorkOrderID"] = workorderID, ["UserID"] = userID };
        Records("inspections").Add(inspection);
        return Answer(inspection);
    }
});

app.MapPost("/{name}.svc", async (string name, HttpRequest request) =>
{
    JsonObject record = await Body(request);
    lock (gate)
    {
        record["ID"] = NextID(name);
        Records(name).Add(record);
        return Answer(record);
    }
});

app.MapPut("/{name}.svc", async (string name, HttpRequest request) =>
{
    JsonObject record = await Body(request);
    lock (gate)
    {
        List<JsonObject> records = Records(name);
        int index = records.FindIndex(existing => (int?)existing["ID"] == (int?)record["ID"]);
        if (index < 0)
            return Answer(null, $"No {name} record with ID {record["ID"]}");
        records[index] = record;
        return Answer(record);
    }
});

app.Run();
