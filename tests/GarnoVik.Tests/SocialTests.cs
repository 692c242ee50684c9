using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GarnoVik.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SocialTests : IDisposable
{
    static readonly string ServerDirectory = AppContext.BaseDirectory
        .Replace(Path.Combine("tests", "GarnoVik.Tests"), Path.Combine("stubs", "GameServer"))
        .Replace(Path.Combine("bin", "GarnoVik.Tests"), Path.Combine("bin", "GameServer"));
    Process _server;

    public SocialTests()
    {
        Application.dataPath = Path.GetFullPath(Path.Combine(sourceDirectory(), "..", "..", "src", "Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-social-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    static string sourceDirectory([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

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

    void boot()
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
    public void explore()
    {
        boot();
        runFrames(() => false, 100);
        GameObject chat = GameObject.Find("Chat");
        Console.WriteLine("chat " + chat + " active " + (chat != null && chat.activeInHierarchy));
        Transform list = chat.transform.Find("FullChat/ChatContent/List");
        Console.WriteLine("list children " + list.childCount);
        chat.transform.Find("FullChat/InputField").GetComponent<UnityEngine.UI.InputField>().text = "hello village";
        EventSystem.Tap(chat.transform.Find("FullChat/SendButton").gameObject);
        runFrames(() => list.childCount > 0, 500);
        Console.WriteLine("list children " + list.childCount);
        foreach (Transform c in list) Console.WriteLine("msg " + c.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        foreach (Exception e in UnityHost.exceptions) Console.WriteLine("EXC " + e);
    }
}
