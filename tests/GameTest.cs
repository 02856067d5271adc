using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using CrossPromoPopup;
using ServiceManager;
using UnityEngine;
using Xunit;

// One engine scene and one console for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a first launch on a new device: an empty scene, no stored prefs or cached images, and
/// the console captured in Log. The backend is the local parse-server (stubs/server/start.sh).
/// </summary>
public abstract class GameTest : IDisposable
{
    public const string Backend = "http://127.0.0.1:1337";
    static readonly HttpClient backend = new HttpClient();
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Host.Clear();
        PlayerPrefs.DeleteAll();
        if (Directory.Exists(CrossPromoUtil.CacheFolder)) Directory.Delete(CrossPromoUtil.CacheFolder, true);
        NewLaunchState();
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        Host.Clear();
        Console.SetOut(console);
    }

    /// <summary>Builds the scene and runs the frames in which LoadService and what it starts run Start.</summary>
    protected static void Launch()
    {
        Scene.Build();
        Host.Frame();
        Host.Frame();
    }

    /// <summary>The program is ended and started again: the stored prefs stay.</summary>
    protected static void Restart()
    {
        Host.Clear();
        NewLaunchState();
        Launch();
    }

    /// <summary>DataUtil's per-launch state (play count and sync windows) as a new launch has it.</summary>
    protected static void NewLaunchState()
    {
        typeof(DataUtil).GetField("lastPlayTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        ((IDictionary)typeof(DataUtil).GetField("objLastRequestTimes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    protected static bool RunUntil(Func<bool> condition)
    {
        return Host.RunUntil(condition, 15);
    }

    /// <summary>How often the text stands in what was logged.</summary>
    protected int Count(string text)
    {
        string log = Log.ToString();
        return (log.Length - log.Replace(text, string.Empty).Length) / text.Length;
    }

    protected static int CountInScene(Type type)
    {
        return UnityEngine.Object.FindObjectsOfType(type).Length;
    }

    /// <summary>The rows of a backend class that match a where object, read with the master key.</summary>
    protected static ArrayList Rows(string className, Hashtable where)
    {
        bool success = false;
        string answer = Send(HttpMethod.Get, className + "?where=" + Uri.EscapeDataString(JSON.JsonEncode(where)), null);
        return (ArrayList)((Hashtable)JSON.JsonDecode(answer, ref success))["results"];
    }

    protected static void AddRow(string className, Hashtable row)
    {
        Send(HttpMethod.Post, className, row);
    }

    /// <summary>Makes row the only row of the Settings class.</summary>
    protected static void SetSettingsRow(Hashtable row)
    {
        foreach (Hashtable old in Rows("Settings", new Hashtable()))
        {
            Send(HttpMethod.Delete, "Settings/" + old["objectId"], null);
        }
        AddRow("Settings", row);
    }

    static string Send(HttpMethod method, string path, Hashtable body)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, Backend + "/1/classes/" + path);
        request.Headers.Add("X-Parse-Application-Id", Scene.ParseApplicationID);
        request.Headers.Add("X-Parse-Master-Key", "book-master-key");
        if (body != null) request.Content = new StringContent(JSON.JsonEncode(body), Encoding.UTF8, "application/json");
        HttpResponseMessage response = backend.Send(request);
        response.EnsureSuccessStatusCode();
        return response.Content.ReadAsStringAsync().Result;
    }
}
