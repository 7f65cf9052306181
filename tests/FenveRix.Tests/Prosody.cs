// Test helpers: the prosody server the chat tests run against, and a chat session that records its events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using FenveRix;
using Xunit;

/// <summary>
/// Tests in the "prosody" collection share one Prosody instance: xUnit creates it before the first
/// of them and disposes it after the last.
/// </summary>
[CollectionDefinition("prosody")]
public class ProsodyCollection : ICollectionFixture<Prosody>
{
}

/// <summary>
/// Starts prosody with the example's config on a temporary data folder, unless something already
/// answers on port 5222, and stops it after the tests.
/// </summary>
public class Prosody : IDisposable
{
    /// <summary>
    /// Both fields stay null when a server was already answering, which is how Dispose knows there
    /// is nothing to stop or delete.
    /// </summary>
    private readonly Process process;
    private readonly string data;

    public Prosody()
    {
        // A server already listening on 5222 is used as it is, so no process is started.
        if (Answers())
            return;
        data = Directory.CreateTempSubdirectory("fenverix-prosody").FullName;
        ProcessStartInfo start = new ProcessStartInfo("prosody", "--config \"" + Path.Combine(AppContext.BaseDirectory, "prosody.cfg.lua") + "\" -F");
        start.Environment["FENVERIX_PROSODY_DATA"] = data;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        process = Process.Start(start);
        // The redirected output and error are read and dropped so that full pipes never block the
        // server.
        process.OutputDataReceived += delegate { };
        process.ErrorDataReceived += delegate { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // Polls every 100 ms for about ten seconds; if the port still does not answer, the
        // constructor returns anyway and the tests fail at their first connection.
        for (int i = 0; i < 100 && !Answers(); i++)
            Thread.Sleep(100);
    }

    private static bool Answers()
    {
        try
        {
            // A successful connection is the whole check; the client is closed at once.
            using (new TcpClient("localhost", 5222))
                return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        if (process == null)
            return;
        process.Kill();
        process.WaitForExit();
        // The data folder is deleted only after the process has exited.
        Directory.Delete(data, true);
    }
}

/// <summary>
/// One BrinonoCommunity on localhost whose events are kept as lines, e.g. "Invite bob".
/// </summary>
public class Chat
{
    public readonly BrinonoCommunity B = new BrinonoCommunity();
    private readonly List<string> events = new List<string>();
    /// <summary>
    /// Index of the first event Wait has not looked at yet; events before it are never matched
    /// again.
    /// </summary>
    private int seen;

    public Chat(bool debug = false, string server = "localhost")
    {
        B.Server = server;
        B.DebugMode = debug;
        B.LoginResultHandler += r => Add("LoginResult " + r);
        B.ConnectionUpdateHandler += c => Add("Connection " + c);
        B.RosterBeginHandler += () => Add("RosterBegin");
        B.RosterEndHandler += () => Add("RosterEnd");
        B.AddToRosterHandler += (u, s) => Add("AddToRoster " + u.GetName() + " " + s);
        B.RemoveFromRosterHandler += u => Add("RemoveFromRoster " + u.GetName());
        B.InviteReceivedHandler += (u, m) => Add("Invite " + u.GetName());
        B.UpdateStatusHandler += (u, m, online) => Add("Status " + u.GetName() + " " + online);
        B.InstantMessageHandler += (u, m, inviter, invite, group) => Add("Message " + u.GetName() + " " + m);
        B.ErrorHandler += e => Add("Error " + e);
        B.ReadStreamHandler += t => Add("Read " + t);
        B.WriteStreamHandler += t => Add("Write " + t);
        B.InitializeBrinonoChat(false);
    }

    private void Add(string e)
    {
        // Handlers may be raised from another thread, so the list is locked and PulseAll wakes a
        // waiting Wait.
        lock (events)
        {
            events.Add(e);
            Monitor.PulseAll(events);
        }
    }

    /// <summary>
    /// Waits for the next event starting with the text, skipping the ones before it.
    /// </summary>
    public string Wait(string start)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        lock (events)
        {
            while (true)
            {
                // On a match, seen moves past it, so two Wait("Status") calls return two different
                // events.
                for (; seen < events.Count; seen++)
                {
                    if (events[seen].StartsWith(start))
                        return events[seen++];
                }
                TimeSpan left = end - DateTime.Now;
                // Monitor.Wait gives up the lock until Add pulses or the time left runs out; the
                // ten seconds cover the whole call, not each wake.
                if (left <= TimeSpan.Zero || !Monitor.Wait(events, left))
                    throw new Xunit.Sdk.XunitException("no '" + start + "' in: " + string.Join(" | ", events));
            }
        }
    }

    public bool Any(string start)
    {
        // Unlike Wait, this looks at every event, including ones already passed.
        lock (events)
            return events.Exists(e => e.StartsWith(start));
    }
}
