using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using SocketIOClient;
using SocketIOClient.Common;

/// <summary>A second player beside the game in this process: a socket.io client of its own that
/// speaks the game's protocol to the stand-in server.</summary>
public sealed class Peer : IDisposable
{
    readonly SocketIO client;
    readonly ConcurrentQueue<JSONObject> received = new ConcurrentQueue<JSONObject>();
    string id;
    /// <summary>The player's facebook_id, from the server's connected event.</summary>
    public string Id => id ??= Next("connected")["userinfo"]["facebook_id"].str;

    /// <summary>Signs in with the token, salted as the game does.</summary>
    public Peer(string token, string device = "peer")
    {
        var query = new NameValueCollection { ["isdebug"] = "n", ["authtoken"] = GameUtils.getSaltedAuthkey(token), ["did"] = device };
        client = new SocketIO(new Uri("http://127.0.0.1:" + Play.Port), new SocketIOOptions { Path = "/socket.io", Query = query, Transport = TransportProtocol.WebSocket });
        client.OnAny((name, ctx) => { received.Enqueue(new JSONObject(ctx.RawText)[1]); return System.Threading.Tasks.Task.CompletedTask; });
        client.ConnectAsync().Wait(10000);
    }

    /// <summary>The next event of that type (and game state), skipping others; the game in this
    /// process runs frames meanwhile.</summary>
    public JSONObject Next(string type, string state = null, double seconds = 30)
    {
        JSONObject found = null;
        Play.Until(() =>
        {
            while (found == null && received.TryDequeue(out var e))
                if (e["type"].str == type && (state == null || e["state"]?.str == state)) found = e;
            return found != null;
        }, seconds);
        return found ?? throw new Exception("no " + type + " " + state);
    }

    /// <summary>Sends a client event, e.g. Say("game", "msg", "dicePlayed").</summary>
    public void Say(string type, params object[] fields)
    {
        var data = new System.Collections.Generic.Dictionary<string, object> { ["type"] = type };
        for (int i = 0; i + 1 < fields.Length; i += 2)
            data[(string)fields[i]] = fields[i + 1] is JSONObject j ? JsonDocument.Parse(j.ToString()).RootElement : fields[i + 1];
        client.EmitAsync("clientEvent", new object[] { data }).Wait(5000);
    }

    public void Dispose()
    {
        client.DisconnectAsync().Wait(2000);
        client.Dispose();
    }
}
