using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarnoVik.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EconomyTests : IDisposable
{
    Process _server;
    readonly List<string> _serverLines = new List<string>();
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _stdout = Console.Out;

    public EconomyTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
        Console.SetOut(_log);
    }

    public void Dispose()
    {
        Console.SetOut(_stdout);
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
    }

    static string serverDll()
    {
        string dir = AppContext.BaseDirectory;
        string sibling = Path.Combine(dir.Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer")), "GameServer.dll");
        return File.Exists(sibling) ? sibling : Path.Combine(dir.Replace("GarnoVik.Tests", "GameServer"), "GameServer.dll");
    }

    void boot()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + serverDll() + "\" --port " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        _server.StandardOutput.ReadLine();
        _server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_serverLines) _serverLines.Add(e.Data); };
        _server.BeginOutputReadLine();

        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(frames(GameHost.bootFinished, 6000));
    }

    static bool frames(Func<bool> until, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !until(); i++) UnityHost.runFrame();
        return until();
    }

    static void frames(int count)
    {
        for (int i = 0; i < count; i++) UnityHost.runFrame();
    }

    [Fact]
    public void probe()
    {
        boot();
        Stopwatch sw = Stopwatch.StartNew();
        frames(3000);
        _stdout.WriteLine("3000 frames: " + sw.ElapsedMilliseconds + " ms");
        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        for (EResource r = EResource.GEMS; r != EResource.SIZE; r++) _stdout.WriteLine(r + " " + rm.getCurrentValue(r) + "/" + rm.getMaxValue(r));
        foreach (Building b in Singleton<BattleMap>.Instance.getAllBuidings())
            _stdout.WriteLine(b.getID() + " " + b.GetType().Name + " " + b.buildingModel.TID + " L" + b.buildingModel.Level + " " + (b is BuildingResource ? ((BuildingResource)b).getCollector().getAmount() + "/" + ((BuildingResource)b).getCollector().getMaxCapacity() : ""));
        _stdout.WriteLine(_log.ToString().Substring(Math.Max(0, _log.ToString().Length - 20000)));
        lock (_serverLines) foreach (string l in _serverLines) _stdout.WriteLine("SERVER " + l);
    }
}
