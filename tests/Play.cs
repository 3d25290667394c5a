using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>Runs the game in this process as the host does, one player at a time, and the stand-in
/// server beside it.</summary>
public static class Play
{
    static Process server;
    /// <summary>The stand-in server's port for this run: a free one, so runs side by side don't meet.</summary>
    public static readonly int Port = FreePort();
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "bgtests-" + Environment.ProcessId);

    /// <summary>Starts the stand-in server once for the whole run (or again after StopServer).</summary>
    public static void Server()
    {
        if (server != null && !server.HasExited) return;
        var dir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/server"));
        var info = new ProcessStartInfo("node", "server.js") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        info.Environment["BG_START_DELAY"] = "1000";
        info.Environment["BG_PORT"] = Port.ToString();
        server = Process.Start(info);
        var ready = new ManualResetEventSlim();
        server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) ready.Set(); };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
        if (!ready.Wait(15000)) throw new Exception("the stand-in server did not start");
    }

    public static void StopServer()
    {
        if (server != null && !server.HasExited) { server.Kill(); server.WaitForExit(); }
        server = null;
    }

    /// <summary>A fresh start of the example as player NAME (its own data folder, device and
    /// Facebook token); the data folder is kept between starts unless wipe.</summary>
    public static void Start(string name = "p1", bool wipe = true, string token = null)
    {
        Stop();
        var data = Path.Combine(Root, name);
        if (wipe && Directory.Exists(data)) Directory.Delete(data, true);
        Environment.SetEnvironmentVariable("BG_DATA", data);
        Environment.SetEnvironmentVariable("BG_DEVICE", "device-" + name);
        Environment.SetEnvironmentVariable("BG_FB_TOKEN", token ?? "token" + name + Environment.ProcessId);
        Environment.SetEnvironmentVariable("BG_GRAPH_URL", "http://127.0.0.1:" + Port);
        Host.Start();
        // Settings.json names the usual port; this run's server listens on its own.
        foreach (var key in new[] { "serverUrl", "avatarUrl", "desktopAuthUrl" })
            GameSettings.pack.SetField(key, GameSettings.pack[key].str.Replace(":5150", ":" + Port));
    }

    static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A fresh start that reaches LoginScene and presses the Facebook button there.</summary>
    public static void SignIn(string name)
    {
        Start(name);
        Xunit.Assert.True(InScene("LoginScene"));
        Host.Press(Host.Find("Login"), "facebookConnectClicked", null);
    }

    /// <summary>Ends the running game: the connection closes and every object is destroyed.</summary>
    public static void Stop()
    {
        NetworkManager.Disconnect();
        PlayerLoop.Reset();
    }

    /// <summary>Runs frames (a millisecond apart, so the network has time) until the condition holds;
    /// false after the given real seconds.</summary>
    public static bool Until(Func<bool> condition, double seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            PlayerLoop.Frame();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Runs frames for the given game seconds.</summary>
    public static void Wait(float seconds)
    {
        float end = Time.time + seconds;
        Until(() => Time.time >= end);
    }

    public static bool InScene(string scene, double seconds = 30) => Until(() => PlayerLoop.ActiveScene == scene, seconds);
}
