using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ShopTests : IDisposable
{
    Process _server;
    readonly List<string> _serverLines = new List<string>();

    public ShopTests()
    {
        Application.dataPath = Path.GetFullPath(Path.Combine(sourceDirectory(), "..", "..", "src", "Assets"));
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik-tests-" + Guid.NewGuid().ToString("N"));
        PlayerPrefs.reload();
    }

    public void Dispose()
    {
        if (_server != null && !_server.HasExited) _server.Kill();
        UnityHost.reset();
    }

    static string sourceDirectory([System.Runtime.CompilerServices.CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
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
        _server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_serverLines) _serverLines.Add(e.Data); };
        _server.BeginOutputReadLine();
        Assert.True(SpinWait.SpinUntil(() => serverSaid("GameServer on"), 10000));

        GameHost.serverAddress = "127.0.0.1:" + port;
        GameHost.start();
        Singleton<GarnoVik.Loading.StartGameFlow>.Instance._playTutorialIfNecesary = false;
        Assert.True(frames(GameHost.bootFinished, 6000));
    }

    bool serverSaid(string text)
    {
        lock (_serverLines) return _serverLines.Exists(l => l.Contains(text));
    }

    static bool frames(Func<bool> until, int maxFrames = 300)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            UnityHost.runFrame();
            Thread.Sleep(1);
        }
        return until();
    }

    void tap(string path)
    {
        GameObject target = GameObject.Find(path);
        Assert.NotNull(target);
        Assert.True(EventSystem.Tap(target), path);
        frames(() => false, 5);
    }

    static List<string> rows(GUIShopDialog dialog)
    {
        List<string> names = new List<string>();
        foreach (Transform row in dialog.transform.Find("Dialog/Categories/List")) names.Add(row.name);
        return names;
    }

    [Fact]
    public void theShopOpensOnEachCategoryWithTheRowsOfTheCSVData()
    {
        boot();
        GUIShop shop = Singleton<GUIManager>.Instance.getGUIShop();
        GUIShopDialog dialog = shop.transform.parent.Find("GUIShopDialog").GetComponent<GUIShopDialog>();

        tap("ShopButton");
        Assert.True(shop.isVisible());

        List<string> buildings = new List<string>();
        foreach (string category in new[] { "Army", "Defense", "Resource" })
        {
            tap("GUIShop/Dialog/Categories/" + category + "Category");
            Assert.True(dialog.isVisible());
            Assert.False(shop.isVisible());
            Console.WriteLine(category + ": " + string.Join(",", rows(dialog)));
            buildings.AddRange(rows(dialog));
            tap("GUIShopDialog/Dialog/Header/BackButton");
            Assert.True(shop.isVisible());
        }
        foreach (string category in new[] { "Treasure", "Shield" })
        {
            tap("GUIShop/Dialog/Categories/" + category + "Category");
            Console.WriteLine(category + ": " + string.Join(",", rows(dialog)));
            tap("GUIShopDialog/Dialog/Header/BackButton");
        }
        foreach (Exception e in UnityHost.exceptions) Console.WriteLine(e);
    }

    [Fact]
    public void probeBuy()
    {
        boot();
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        Console.WriteLine("gold " + resources.getCurrentValue(EResource.GOLD) + " gems " + resources.getCurrentValue(EResource.GEMS));
        tap("ShopButton");
        tap("GUIShop/Dialog/Categories/DefenseCategory");
        foreach (Transform row in GameObject.Find("GUIShopDialog/Dialog/Categories/List").transform)
            Console.WriteLine(row.name + " cost " + row.Find("Cost/Text").GetComponent<TMPro.TextMeshProUGUI>().text + " amount " + row.Find("Amount/Text").GetComponent<TMPro.TextMeshProUGUI>().text + " locked " + row.Find("Locked").gameObject.activeSelf);
        tap("GUIShopDialog/Dialog/Categories/List/Archer Tower");
        Console.WriteLine("accept active " + GameObject.Find("SharedBuildingGUI/ConstructionButtons/AcceptButton"));
        tap("SharedBuildingGUI/ConstructionButtons/AcceptButton");
        frames(() => false, 30);
        Console.WriteLine("gold " + resources.getCurrentValue(EResource.GOLD));
        foreach (Building b in Singleton<BattleMap>.Instance.getAllBuidings()) if (b.buildingModel.TID == TID.TID_BUILDING_ARCHER_TOWER) Console.WriteLine("archer " + b.getID() + " " + b.cell);
        lock (_serverLines) foreach (string l in _serverLines) Console.WriteLine("SERVER " + l);
        foreach (Exception e in UnityHost.exceptions) Console.WriteLine(e);
    }
}
