// The leaderboard and analytics jobs, with the host under http_proxy pointing at the stats stand-in, and at a
// server whose user lists come back malformed.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so every test starts its own stats process on a fresh
/// port.
/// </summary>
public class StatsTests : IDisposable
{
    readonly Process server;
    /// <summary>
    /// Holds every line the process prints, guarded by locking on itself; each write pulses it so
    /// that a waiting Log wakes.
    /// </summary>
    readonly StringBuilder log = new StringBuilder();
    readonly string proxy;

    public StatsTests()
    {
        // FreePort releases the port before returning, so the process can bind it.
        int port = Session.FreePort();
        proxy = "http://127.0.0.1:" + port;
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "stats-server.dll") + " " + port)
        {
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        server = Process.Start(start);
        // Lines arrive on another thread, so appending and PulseAll happen under the same lock
        // that Log waits on.
        server.OutputDataReceived += (sender, e) => { lock (log) { log.AppendLine(e.Data); Monitor.PulseAll(log); } };
        server.BeginOutputReadLine();
        // If the process never prints listening, the constructor kills it itself, since xUnit does
        // not call Dispose on an instance whose constructor threw.
        if (!Log("listening").Contains("listening"))
        {
            Dispose();
            Assert.Fail("the stats stand-in did not start");
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.Dispose();
    }

    // What the stand-in printed, once it holds expected (or after five seconds).
    string Log(string expected = "")
    {
        // Makes up to 50 waits of 100 ms, about five seconds; Monitor.Wait releases the lock so
        // output can be appended meanwhile.
        for (int i = 0; ; i++)
            lock (log)
                if (log.ToString().Contains(expected) || i == 50)
                    return log.ToString();
                else
                    Monitor.Wait(log, 100);
    }

    static string Player(string name, params object[] more)
    {
        // The first six slots hold the tutorial flag, HaveNickname and the nickname, so each
        // player posts under a name; any further pairs follow them.
        var prefs = new object[more.Length + 6];
        new object[] { "completedTutorial", 1, "HaveNickname", 1, "Nickname", name }.CopyTo(prefs, 0);
        more.CopyTo(prefs, 6);
        return Session.NewPrefs(prefs);
    }

    [Fact]
    public void ScoresArePostedOrKeptPendingAndBoardsAndRivalComeFromTheServer()
    {
        string aliceDistance;
        using (var s = new Session(Player("alice"), proxy))
        {
            // The first player drives with D for 30 s, then holds A to end the run.
            s.Do("click GUIManager StartGame", "hold D", "wait 30", "release D", "hold A");
            aliceDistance = Session.Field(s.Until("^state DIED "), "distance");
            s.Until("^label EndTotal");
            s.Quit();
        }
        // The server's log must show the score posted with the distance shown at death.
        Assert.Contains("score alice distance=" + aliceDistance, Log("score alice"));

        // bob's old best, 500, is nearer alice's run than his own short one.
        using (var s = new Session(Player("bob", "submitDistance", 500), proxy))
        {
            s.Do("click GUIManager StartGame", "hold A");
            string end = s.Until("^label EndTotal", 60);
            Assert.Equal("alice", Session.Label(end, "EndRivalName"));
            Assert.Equal(aliceDistance, Session.Label(end, "EndRival"));
            // Opening the board fetches it from the server. The first player ranks 1 with the same
            // distance, and the second player is listed too.
            s.Do("click LeaderBoardManager OnDisplay");
            string board = s.Until("^label DistanceName2", 5, 0.2f);
            Assert.Equal("alice", Session.Label(board, "DistanceName1"));
            Assert.Equal(aliceDistance, Session.Label(board, "DistancePoints1"));
            Assert.Equal("1", Session.Label(board, "DistanceRank1"));
            Assert.Equal("bob", Session.Label(board, "DistanceName2"));
            Assert.NotNull(Session.Label(board, "CoinsName2"));
            s.Quit();
        }

        // Offline, the score stays pending in the prefs; it is sent at the next start.
        string carol = Player("carol");
        // Without a proxy the Session points http_proxy at a port nobody listens on, so the score
        // cannot be sent.
        using (var s = new Session(carol))
        {
            s.Do("click GUIManager StartGame", "hold A");
            s.Until("^state DIED ");
            s.Quit();
            // A statsToSubmit of 1 records the unsent score.
            Assert.Equal("1", s.SavedPrefs()["statsToSubmit"]);
        }
        Assert.DoesNotContain("score carol", Log());
        using (var s = new Session(carol, proxy))
        {
            // One second after starting with the server reachable, the pending score has been sent
            // and the flag is 0.
            s.Do("wait 1");
            s.Quit();
            Assert.Equal("0", s.SavedPrefs()["statsToSubmit"]);
        }
        Assert.Contains("score carol distance=", Log("score carol"));
    }

    [Fact]
    public void MalformedUserListsLeaveTheEndScreenAndTheBoardWorking()
    {
        // A server whose board holds one score while every user list comes back malformed: the
        // users are read from every second getdist and from getcoins.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int boards = 0;
        // Accepts connections in a loop and handles each one on its own task.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        var reader = new StreamReader(client.GetStream(), Encoding.Latin1);
                        string line;
                        int length = 0;
                        // Reads headers up to the blank line, keeping Content-Length; a request
                        // without that header is treated as having a body length of 0.
                        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                length = int.Parse(line.Substring(15).Trim());
                        var body = new char[length];
                        // ReadAsync may return fewer chars than asked, so it loops until the body
                        // is full. Latin1 maps one byte to one char, so the char count matches the
                        // byte length.
                        for (int read = 0; read < length; )
                            read += await reader.ReadAsync(body, read, length - read);
                        // Interlocked keeps the count right across concurrent requests. The 1st,
                        // 3rd and later odd getdist requests get the one-score board, other
                        // requests with a body get "oops", and requests without a body get an
                        // empty answer.
                        string answer = new string(body).Contains("action=getdist") && Interlocked.Increment(ref boards) % 2 == 1
                            ? "{\"success\":true,\"result\":[{\"id\":7,\"name\":\"zed\",\"distance\":300,\"coins\":5}]}"
                            : length > 0 ? "oops" : "";
                        // The answer is plain ASCII, so its char length equals its byte length for
                        // Content-Length.
                        await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + answer.Length
                            + "\r\nConnection: close\r\n\r\n" + answer));
                    }
                });
            }
        });
        try
        {
            using (var s = new Session(Player("erin"), "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                s.Do("click GUIManager StartGame", "hold A");
                // With no readable user list, the rival falls back to the player's last run.
                Assert.Equal("Last Run", Session.Label(s.Until("^label EndTotal"), "EndRivalName"));
                s.Do("click LeaderBoardManager OnDisplay");
                // The board still shows its one score of 300.
                Assert.Equal("300", Session.Label(s.Until("^label DistancePoints1", 5, 0.2f), "DistancePoints1"));
            }
        }
        finally
        {
            // Stopping the listener in finally frees it even when an assertion fails.
            listener.Stop();
        }
    }

    [Fact]
    public void AppStartRunStartRunEndAndAppEndReachAnalytics()
    {
        using (var s = new Session(Player("dave"), proxy))
        {
            s.Do("click GUIManager StartGame", "hold A");
            string died = s.Until("^state DIED ");
            s.Quit();
            string hits = Log("AppEnd");
            // Each hit is matched up to its trailing space or &, so a longer value would not pass.
            // The end hit carries the distance and coins shown at death for game number 0.
            Assert.Contains("analytics page=&AppStart=960_640 ", hits);
            Assert.Contains("analytics page=&GameNumber=0&Start=NotFirstTime ", hits);
            Assert.Contains("analytics page=&GameNumber=0&End&Distance=" + Session.Field(died, "distance") + "&Coins=" + Session.Field(died, "run") + "&", hits);
            Assert.Contains("analytics page=&AppEnd=960_640_960_640&NumberOfRunsThisSession=1 ", hits);
        }
    }
}
