using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

public class BattleMapWorldTests : IDisposable
{
    static readonly string ServerDirectory = AppContext.BaseDirectory.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")).Replace("GarnoVik.Tests", "GameServer");
    Process _server;

    static string repository([CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..")); }

    public BattleMapWorldTests()
    {
        Application.dataPath = Path.Combine(repository(), "src", "Assets");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-world-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
    }

    static bool runFrames(Func<bool> until, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            UnityHost.runFrame();
            Thread.Sleep(1);
        }
        return until();
    }

    void bootToVillage()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(ServerDirectory, "GameServer.dll") + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(runFrames(GameHost.bootFinished, 6000));
    }

    [Fact]
    public void boots()
    {
        bootToVillage();
    }
}
