// Runs the game's server stand-in (stubs/GameServer) as its own process on a free loopback port and
// points the game at it through GAME_SERVER_URL.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

public sealed class TestServer : IDisposable
{
    readonly Process process;
    public string Url { get; private set; }

    TestServer(Process process, string url)
    {
        this.process = process;
        Url = url;
    }

    public static TestServer Start()
    {
        // Binding to port 0 makes the OS choose a free loopback port, and stopping the probe
        // releases it so the child process can bind that same number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\" " + port)
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        var process = Process.Start(info);
        string line;
        // Blocks until the child prints a line beginning with "listening", or until its output
        // ends.
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("listening"))
        {
        }
        // Drains the rest of the child's output in the background, so a full pipe cannot stall the
        // child's writes.
        process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        string url = "http://127.0.0.1:" + port + "/";
        // The variable is process-wide, so every caller in this test process sees the same server
        // until Dispose clears it.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        return new TestServer(process, url);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        if (!process.HasExited)
        {
            process.Kill();
        }
        process.WaitForExit();
        process.Dispose();
    }
}
