// Stand-in for the game's leaderboard server and the analytics endpoint: an HTTP proxy target on 127.0.0.1 that keeps posted scores and prints analytics hits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Web;

var port = int.Parse(args[0]);
var players = new Dictionary<string, Player>();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"stats-server listening on 127.0.0.1:{port}");

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using (client)
    {
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.Latin1);
        var requestLine = await reader.ReadLineAsync();
        if (string.IsNullOrEmpty(requestLine)) return;
        var parts = requestLine.Split(' ');
        string host = null, line;
        int length = 0;
        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
        {
            var colon = line.IndexOf(':');
            var name = line[..colon].Trim().ToLowerInvariant();
            if (name == "host") host = line[(colon + 1)..].Trim();
            if (name == "content-length") length = int.Parse(line[(colon + 1)..].Trim());
        }
        var body = new char[length];
        for (int read = 0; read < length; )
            read += await reader.ReadAsync(body, read, length - read);

        // Proxy form carries the absolute address; a direct request names its host in the header.
        var uri = parts[1].StartsWith("http://") ? new Uri(parts[1]) : new Uri("http://" + host + parts[1]);
        var (status, type, answer) = Answer(parts[0], uri, HttpUtility.ParseQueryString(new string(body)));

        var bytes = Encoding.UTF8.GetBytes(answer);
        var head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\nContent-Type: {type}\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
        await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
        await stream.WriteAsync(bytes);
    }
}

(int, string, string) Answer(string method, Uri uri, System.Collections.Specialized.NameValueCollection form)
{
    if (uri.Host == "www.google-analytics.com" && uri.AbsolutePath == "/__utm.gif")
    {
        var hit = HttpUtility.ParseQueryString(uri.Query);
        Console.WriteLine($"analytics page={hit["utmdt"]} utmp={hit["utmp"]}");
        // Google Analytics answers a __utm.gif hit with a one-pixel GIF image, while this stub
        // sends an empty body under the image/gif type.
        return (200, "image/gif", "");
    }
    if (uri.Host != "stats.example" || uri.AbsolutePath != "/api")
        return (404, "text/plain", "not found");
    if (method == "GET")
        return (200, "text/plain", "");

    lock (players)
    {
        switch (form["action"])
        {
            case "postscore":
                var name = form["name"];
                if (string.IsNullOrEmpty(name) || !int.TryParse(form["distance"], out var distance) || !int.TryParse(form["coins"], out var coins))
                    return (400, "application/json", Json(new { success = false, error = "bad score" }));
                if (!players.TryGetValue(name, out var player))
                    players[name] = player = new Player { id = players.Count + 1, name = name };
                player.distance = Math.Max(player.distance, distance);
                player.coins = Math.Max(player.coins, coins);
                Console.WriteLine($"score {name} distance={distance} coins={coins}");
                return (200, "application/json", Json(new { success = true }));
            case "getdist":
                return (200, "application/json", Json(new { success = true, result = players.Values.OrderByDescending(p => p.distance) }));
            case "getcoins":
                return (200, "application/json", Json(new { success = true, result = players.Values.OrderByDescending(p => p.coins) }));
            default:
                return (400, "application/json", Json(new { success = false, error = "unknown action" }));
        }
    }
}

static string Json(object value) => JsonSerializer.Serialize(value);

class Player
{
    public int id { get; set; }
    public string name { get; set; }
    public int distance { get; set; }
    public int coins { get; set; }
}
