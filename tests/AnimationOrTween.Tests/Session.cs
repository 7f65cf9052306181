// Runs the game host example in its own process, with its own prefs file, and drives it command by command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

sealed class Session : IDisposable
{
    readonly Process process;
    public readonly string Prefs;
    public readonly StringBuilder Transcript = new StringBuilder();

    /// <summary>Starts the host on prefs (a new empty file when null), offline unless proxy names a server.</summary>
    public Session(string prefs = null, string proxy = null)
    {
        Prefs = prefs ?? NewPrefs();
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AnimationOrTween.Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["UNITY_PLAYERPREFS"] = Prefs;
        start.Environment["http_proxy"] = proxy ?? "http://127.0.0.1:" + FreePort();   // nobody listens there
        process = Process.Start(start);
    }

    /// <summary>A new prefs file holding the given ints and strings.</summary>
    public static string NewPrefs(params object[] keysAndValues)
    {
        string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        var text = new StringBuilder();
        for (int i = 0; i < keysAndValues.Length; i += 2)
            text.Append(keysAndValues[i + 1] is int ? "i" : "s").Append('\t').Append(keysAndValues[i]).Append('\t')
                .Append(keysAndValues[i + 1]).Append('\n');
        File.WriteAllText(path, text.ToString());
        return path;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands)
            process.StandardInput.WriteLine(command);
    }

    /// <summary>Shows, and returns what was printed since the previous show up to the end of this one.</summary>
    public string Show()
    {
        Do("show");
        var block = new StringBuilder();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null)
        {
            block.AppendLine(line);
            if (line.StartsWith("sound "))
                break;
        }
        Transcript.Append(block);
        return block.ToString();
    }

    /// <summary>Runs game time step by step until the show matches pattern; fails after limit seconds.</summary>
    public string Until(string pattern, float limit = 60, float step = 0.5f)
    {
        string printed = "";
        for (float t = 0; t <= limit; t += step)
        {
            Do("wait " + step.ToString(CultureInfo.InvariantCulture));
            string show = Show();
            printed += show;
            if (Regex.IsMatch(show, pattern, RegexOptions.Multiline))
                return printed;
        }
        Assert.Fail("no '" + pattern + "' within " + limit + " s:\n" + Transcript);
        return null;
    }

    /// <summary>Quits (the prefs are saved) and returns what was printed since the last show.</summary>
    public string Quit()
    {
        Do("quit");
        string rest = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Transcript.Append(rest);
        return rest;
    }

    public void Dispose()
    {
        if (!process.HasExited)
            process.Kill();
        process.Dispose();
    }

    /// <summary>The last text shown for the label, null when it is not shown.</summary>
    public static string Label(string shown, string name)
    {
        MatchCollection m = Regex.Matches(shown, "^label " + name + ": (.*?)\r?$", RegexOptions.Multiline);
        return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
    }

    /// <summary>The last word after key in a show: state, died, lives, money, run, distance, speed, tile, reward...</summary>
    public static string Field(string shown, string key)
    {
        MatchCollection m = Regex.Matches(shown, "(?:^| )" + key + " (\\S+)", RegexOptions.Multiline);
        return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
    }

    public static float Number(string shown, string key)
    {
        return float.Parse(Field(shown, key), CultureInfo.InvariantCulture);
    }

    /// <summary>The truck's last shown position.</summary>
    public static float[] Truck(string shown)
    {
        MatchCollection m = Regex.Matches(shown, @"^truck \((\S+), (\S+), (\S+)\)", RegexOptions.Multiline);
        GroupCollection g = m[m.Count - 1].Groups;
        return new[] { float.Parse(g[1].Value, CultureInfo.InvariantCulture), float.Parse(g[2].Value, CultureInfo.InvariantCulture),
            float.Parse(g[3].Value, CultureInfo.InvariantCulture) };
    }

    public Dictionary<string, string> SavedPrefs()
    {
        var prefs = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Prefs))
        {
            string[] parts = line.Split('\t');
            if (parts.Length == 3)
                prefs[parts[1]] = parts[2];
        }
        return prefs;
    }
}
