// Stand-in for the cloud access-control service that PANRServ signs in to, and for the local
// security system's output port. It serves the REST calls PANRServ makes (api/v0 and api/v2, HTTP
// Basic credentials), the STOMP 1.2 events over the websocket /websocket/secure, a control endpoint
// /standin/events/{topic} that publishes a door event as if it had happened at a device, and a TCP
// listener that prints each line PANRServ relays to the local system. Its tenant, users and doors
// come from data.json; door commands change the doors' state and publish what happened.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var data = JsonSerializer.Deserialize<StandInData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
var topics = new[] { "access-points-activity", "access-points-alert", "access-points-lock-status", "access-points-connected" };
var subscribers = new ConcurrentDictionary<Subscriber, bool>();
var json = new JsonSerializerOptions { PropertyNamingPolicy = null };
long messageId = 0, activityId = 0;

void Log(string line) => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
app.UseWebSockets();

// Every call of the service's own API, the websocket included, needs the stand-in's user and password.
app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value ?? "";
    if (path.StartsWith("/api/") || path.StartsWith("/websocket/"))
    {
        var header = context.Request.Headers.Authorization.ToString();
        var given = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])) : "";
        if (given != data.User + ":" + data.Password)
        {
            Log($"401 {context.Request.Method} {path} (credentials refused)");
            context.Response.Headers.WWWAuthenticate = "Basic realm=\"standin\"";
            context.Response.StatusCode = 401;
            await context.Response.WriteAsJsonAsync(new { errorMessage = "Bad credentials" });
            return;
        }
        Log($"{context.Request.Method} {path}{context.Request.QueryString}");
    }
    await next();
});

object UserJson(UserData user, bool images) => new
{
    user.Id, user.FirstName, user.LastName, user.MiddleInitial,
    UserImage = images && !user.NoImage ? data.PlaceholderImage : null
};
object DoorJson(Door door) => new { door.Id, door.Name, door.Model, door.MacAddress, door.LockStatus, door.OpenStatus, door.IsConnected };
object StatusJson(Door door) => new
{
    AccessPointId = door.Id, AccessPointName = door.Name, door.LockStatus, door.OpenStatus, door.IsConnected,
    State = door.LockStatus, UpdatedTime = DateTime.UtcNow
};

app.MapGet("/standin/health", () => "ok");

app.MapPost("/api/v0/authentication/pingPureAccessForPanrServ",
    () => UserJson(data.Users.Single(user => user.Id == data.SignedInUserId), false));
app.MapGet("/api/v0/activedirectory/getTenantForActiveDirectoryByUser", () => data.Tenant);

// Given userIds (comma-separated), the page is those users; the caller sends one slice of ids per page.
app.MapGet("/api/v2/users", (int? limit, int? offset, bool? includeImages, string? userIds) =>
{
    var ids = (userIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToHashSet();
    return (ids.Count == 0 ? data.Users.Skip(offset ?? 0) : data.Users.Where(user => ids.Contains(user.Id)))
        .Take(limit ?? 500).Select(user => UserJson(user, includeImages == true));
});
app.MapGet("/api/v2/users/{id:long}", (long id, bool? includeImages) =>
    data.Users.FirstOrDefault(user => user.Id == id) is { } user ? Results.Json(UserJson(user, includeImages == true), json) : Results.NotFound());

app.MapGet("/api/v2/accesspoints", (int? limit, int? offset) =>
    data.AccessPoints.Skip(offset ?? 0).Take(limit ?? 500).Select(DoorJson));
app.MapGet("/api/v2/accesspoints/status", (string? accessPointIds) =>
{
    var ids = (accessPointIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToHashSet();
    lock (data) return data.AccessPoints.Where(door => ids.Contains(door.Id)).Select(StatusJson).ToList();
});
app.MapGet("/api/v2/accesspoints/{id:long}", (long id) =>
    data.AccessPoints.FirstOrDefault(door => door.Id == id) is { } door ? Results.Json(DoorJson(door), json) : Results.NotFound());

app.MapPut("/api/v2/accesspoints/commands", (List<DoorCommand> commands) =>
{
    foreach (var command in commands)
    {
        var door = data.AccessPoints.FirstOrDefault(candidate => candidate.Id == command.Id);
        if (door == null) return Results.NotFound(new { errorMessage = $"No access point {command.Id}" });
        string eventType;
        lock (data)
        {
            switch (command.Command)
            {
                case "unlock": door.LockStatus = "UNLOCKED"; eventType = "Unlock"; break;
                case "lockdown": door.LockStatus = "LOCKDOWN"; eventType = "Lockdown"; break;
                case "schedule": door.LockStatus = "LOCKED"; eventType = "NormalReset"; break;
                case "admit": door.OpenStatus = "OPEN"; eventType = "Admit"; break;
                default: return Results.BadRequest(new { errorMessage = $"Unknown command {command.Command}" });
            }
        }
        Log($"door {door.Id} '{door.Name}': {command.Command} -> {door.LockStatus}/{door.OpenStatus}");
        var user = data.Users.Single(candidate => candidate.Id == data.SignedInUserId);
        Publish("access-points-activity", JsonSerializer.Serialize(new
        {
            Id = Interlocked.Increment(ref activityId), CTime = DateTime.UtcNow, AccessPointId = door.Id, AccessPointName = door.Name,
            UserId = user.Id, DisplayName = $"{user.FirstName} {user.LastName}", CredentialValue = "", EventType = eventType,
            TenantId = data.Tenant.Id, door.TimezoneId, door.LockStatus
        }, json));
        Publish("access-points-lock-status", JsonSerializer.Serialize(StatusJson(door), json));
        if (command.Command == "admit")
        {
            // The door stands open for a moment, then closes again.
            _ = Task.Delay(3000).ContinueWith(_ =>
            {
                lock (data) door.OpenStatus = "CLOSED";
                Publish("access-points-lock-status", JsonSerializer.Serialize(StatusJson(door), json));
            });
        }
    }
    return Results.Ok(new { result = "ok" });
});

// A door event that would happen at a device: the body is published as it is on the tenant's topic.
app.MapPost("/standin/events/{topic}", async (string topic, HttpRequest request) =>
{
    if (!topics.Contains(topic)) return Results.BadRequest(new { errorMessage = $"Unknown topic {topic}" });
    var body = await new StreamReader(request.Body).ReadToEndAsync();
    JsonNode.Parse(body);
    return Results.Ok(new { delivered = Publish(topic, body) });
});

app.Map("/websocket/secure", async context =>
{
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    var subscriber = new Subscriber(await context.WebSockets.AcceptWebSocketAsync());
    subscribers[subscriber] = true;
    Log("websocket opened");
    try
    {
        var buffer = new byte[16 * 1024];
        var frame = new StringBuilder();
        while (subscriber.Socket.State == WebSocketState.Open)
        {
            var received = await subscriber.Socket.ReceiveAsync(buffer, CancellationToken.None);
            if (received.MessageType == WebSocketMessageType.Close)
            {
                await subscriber.Close();
                break;
            }
            frame.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
            if (!received.EndOfMessage) continue;
            await HandleFrame(subscriber, frame.ToString());
            frame.Clear();
        }
    }
    catch (WebSocketException) { }
    finally
    {
        subscribers.TryRemove(subscriber, out _);
        Log("websocket closed");
    }
});

async Task HandleFrame(Subscriber subscriber, string text)
{
    var head = text.Split("\n\n", 2)[0].Replace("\r", "").Split('\n');
    var command = head[0].Trim();
    if (command.Length == 0) return;  // a heart-beat
    var headers = head.Skip(1).Where(line => line.Contains(':'))
        .ToDictionary(line => line[..line.IndexOf(':')], line => line[(line.IndexOf(':') + 1)..]);
    // This stub never answers a receipt header. A STOMP 1.2 server replies with a RECEIPT frame to
    // any frame that carries one, DISCONNECT included.
    switch (command)
    {
        case "CONNECT":
        case "STOMP":
            Log($"CONNECT host={headers.GetValueOrDefault("host")} accept-version={headers.GetValueOrDefault("accept-version")}");
            // Answers with version 1.2 whatever accept-version the client lists, and with
            // heart-beat 0,0, so neither side sends heart-beats. A STOMP 1.2 server instead picks
            // the highest version that both sides support, and answers with an ERROR frame when
            // they share none.
            await subscriber.Send("CONNECTED\nversion:1.2\nheart-beat:0,0\n\n\0");
            break;
        case "SUBSCRIBE":
            subscriber.Destinations[headers.GetValueOrDefault("destination") ?? ""] = headers.GetValueOrDefault("id") ?? "";
            Log($"SUBSCRIBE id={headers.GetValueOrDefault("id")} destination={headers.GetValueOrDefault("destination")}");
            break;
        case "UNSUBSCRIBE":
            foreach (var pair in subscriber.Destinations.Where(pair => pair.Value == headers.GetValueOrDefault("id")))
                subscriber.Destinations.TryRemove(pair.Key, out _);
            break;
        case "DISCONNECT":
            await subscriber.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
            break;
        default:
            // The socket stays open after this ERROR frame, while a STOMP 1.2 server closes the
            // connection just after sending one.
            await subscriber.Send($"ERROR\nmessage:unsupported frame {command}\n\n\0");
            break;
    }
}

int Publish(string topic, string body)
{
    var destination = $"/topic/tenant-{data.Tenant.Id}-{topic}";
    var delivered = 0;
    foreach (var subscriber in subscribers.Keys)
    {
        if (!subscriber.Destinations.TryGetValue(destination, out var id)) continue;
        var frame = $"MESSAGE\ndestination:{destination}\nsubscription:{id}\nmessage-id:{Interlocked.Increment(ref messageId)}\n" +
                    $"content-type:application/json\ncontent-length:{Encoding.UTF8.GetByteCount(body)}\n\n{body}\0";
        subscriber.Send(frame).Wait();
        delivered++;
    }
    Log($"published {topic} to {delivered} subscriber(s): {body}");
    return delivered;
}

// The local security system's output port: every '|'-ended line PANRServ sends is printed.
var outputPort = int.Parse(Environment.GetEnvironmentVariable("STANDIN_OUTPUT_PORT") ?? "1234");
var outputListener = new TcpListener(IPAddress.Loopback, outputPort);
outputListener.Start();
Log($"output listener on 127.0.0.1:{outputPort}");
_ = Task.Run(async () =>
{
    while (true)
    {
        var client = await outputListener.AcceptTcpClientAsync();
        _ = Task.Run(async () =>
        {
            using (client)
            {
                var stream = client.GetStream();
                var buffer = new byte[8192];
                var pending = "";
                int count;
                while ((count = await stream.ReadAsync(buffer)) > 0)
                {
                    pending += Encoding.Latin1.GetString(buffer, 0, count);
                    int end;
                    while ((end = pending.IndexOf('|')) >= 0)
                    {
                        Log("OUTPUT " + pending[..(end + 1)]);
                        pending = pending[(end + 1)..];
                    }
                }
            }
        });
    }
});

app.Run();

class StandInData
{
    public string User { get; set; } = "";
    public string Password { get; set; } = "";
    public long SignedInUserId { get; set; }
    public Tenant Tenant { get; set; } = new();
    public string PlaceholderImage { get; set; } = "";
    public List<UserData> Users { get; set; } = new();
    public List<Door> AccessPoints { get; set; } = new();
}

class Tenant
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
}

class UserData
{
    public long Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? MiddleInitial { get; set; }
    public bool NoImage { get; set; }
}

class Door
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string Model { get; set; } = "";
    public string MacAddress { get; set; } = "";
    public string LockStatus { get; set; } = "";
    public string OpenStatus { get; set; } = "";
    public bool IsConnected { get; set; }
    public string TimezoneId { get; set; } = "";
}

class DoorCommand
{
    public long Id { get; set; }
    public string Command { get; set; } = "";
}

class Subscriber(WebSocket socket)
{
    private readonly SemaphoreSlim _sending = new(1, 1);
    public WebSocket Socket { get; } = socket;
    public ConcurrentDictionary<string, string> Destinations { get; } = new();

    /// <summary>
    /// Answers the client's close frame, which completes the closing handshake.
    /// </summary>
    public async Task Close()
    {
        await _sending.WaitAsync();
        try
        {
            await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        finally
        {
            _sending.Release();
        }
    }

    public async Task Send(string frame)
    {
        await _sending.WaitAsync();
        try
        {
            if (Socket.State == WebSocketState.Open)
                await Socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        finally
        {
            _sending.Release();
        }
    }
}
