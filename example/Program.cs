/*
 * Drives the game from a console. A background thread reads lines from standard input into a
 * blocking queue. The main thread builds the scene, then loops: it runs one frame and waits up to
 * 20 ms for a command. Commands tap a button found by name, pause or resume the host, pass a JSON
 * receipt to IAPDataSynchronizer.LogIAP, or print the active object tree. Engine calls stay on the
 * main thread, because the reader thread only adds strings to the queue.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ServiceManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game's scripts on the engine stand-in: builds the scene, runs frames, and takes typed commands
/// for what a player (or the purchase flow) does.
/// </summary>
public static class Program
{
    const string Help = "commands: tap NAME | pause | resume | buy {receipt json} | scene | quit";

    public static void Main()
    {
        // The queue is the only thing the two threads share, and it lets the reader add lines
        // while the main loop takes them.
        BlockingCollection<string> commands = new BlockingCollection<string>();
        // The reader is a background thread, so it does not keep the process alive after Main
        // returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // When input ends, ReadLine gives null and a "quit" is queued, so the main loop
            // returns instead of idling forever.
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        Scene.Build();
        Console.WriteLine(Help);
        while (true)
        {
            Host.Frame();
            string command;
            // With no command after 20 ms the loop goes on to the next frame, so frames keep
            // running while the console is idle.
            if (!commands.TryTake(out command, 20)) continue;
            // The limit of two parts keeps the rest of the line whole: "buy {"a": 1}" gives "buy"
            // and the full JSON text with its spaces. A blank line gives a single empty word,
            // which the "" case ignores.
            string[] words = command.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0])
            {
                case "tap": Tap(argument); break;
                case "pause": Host.Pause(true); break;
                case "resume": Host.Pause(false); break;
                case "buy": Buy(argument); break;
                case "scene": PrintScene(); break;
                case "quit": return;
                case "": break;
                default: Console.WriteLine(Help); break;
            }
        }
    }

    /// <summary>Taps the active button of that name.</summary>
    public static void Tap(string name)
    {
        // Only the first match by GameObject name is used, so of two buttons with the same name
        // one is tapped. Invoking onClick runs its listeners at once, within this frame.
        Button button = UnityEngine.Object.FindObjectsOfType(typeof(Button)).Cast<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (button == null) Console.WriteLine("no active button named " + name);
        else button.onClick.Invoke();
    }

    // The purchase flow hands a receipt to IAPDataSynchronizer.LogIAP.
    static void Buy(string json)
    {
        bool success = false;
        // Only a JSON object decodes to a Hashtable; an array, a number or text that is not JSON
        // leaves receipt null.
        Hashtable receipt = JSON.JsonDecode(json, ref success) as Hashtable;
        if (receipt == null) Console.WriteLine("buy takes a receipt as a JSON object");
        else Singleton<IAPDataSynchronizer>.Instance.LogIAP(receipt);
    }

    static void PrintScene()
    {
        // Transforms without a parent are the roots, and each root's subtree is printed from depth
        // 0.
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null))
        {
            Print(root, 0);
        }
    }

    static void Print(Transform transform, int depth)
    {
        GameObject gameObject = transform.gameObject;
        // Returning here skips the whole subtree, because no child of an inactive object is active
        // in the hierarchy.
        if (!gameObject.activeInHierarchy) return;
        // Each level indents by two spaces, so an object at depth 2 starts with four.
        string line = new string(' ', depth * 2) + gameObject.name;
        Text text = gameObject.GetComponent<Text>();
        if (text != null) line += " text=\"" + text.text + "\"";
        Image image = gameObject.GetComponent<Image>();
        // For example, " sprite 256x128 cover" gives the texture's width and height, then the
        // sprite's name.
        if (image != null && image.sprite != null) line += " sprite " + image.sprite.texture.width + "x" + image.sprite.texture.height + " " + image.sprite.name;
        if (gameObject.GetComponent<Button>() != null) line += " [button]";
        Console.WriteLine(line);
        // Children are visited in sibling order, one level deeper each time.
        for (int i = 0; i < transform.childCount; i++) Print(transform.GetChild(i), depth + 1);
    }
}
