// The start: settings, the loader scene, then the frame loop driven by commands on standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    const string Help =
        "commands: frames N | key <KeyCode> down|up | mouse down|up X Y | click <object path> | state | quit";

    public static int Main(string[] args)
    {
        // The progress file lives in persistentDataPath; a fixed folder lets a second start load it.
        string dataPath = Path.Combine(Path.GetTempPath(), "defence-example");
        bool minimal = Array.IndexOf(args, "--minimal") >= 0;   // the least content the start path reads
        // A later "--data" overrides an earlier one, and a trailing "--data" with no value after
        // it is ignored because the loop stops one short of the end.
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--data") dataPath = args[i + 1];
        if (minimal) Scenes.Start(dataPath, Scenes.MinimalContent);
        else Scenes.Start(dataPath);
        Console.WriteLine("persistentDataPath: " + Engine.persistentDataPath);
        Console.WriteLine(Help);
        Console.WriteLine(Scenes.State());

        string line;
        // ReadLine returns null at the end of input, which ends the loop and makes Main return 0
        // without quitting through the game.
        while ((line = Console.In.ReadLine()) != null)
        {
            // A null separator splits on any whitespace and drops empty entries, so "  key  A down
            // " gives ["key", "A", "down"].
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // A bad command, such as a missing word, a non-number or an unknown KeyCode, throws
            // here; the message is printed and the loop goes on.
            try
            {
                Run(w);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            Console.WriteLine(Scenes.State());
            if (Engine.quitRequested)      // the game called Application.Quit
            {
                // SaveAll names the progress file; list what it wrote.
                Console.WriteLine("quit; saved: " + string.Join(", ", Directory.GetFiles(Engine.persistentDataPath, "*.dat")));
                break;
            }
        }
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same in every locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                Engine.Run(w.Length > 1 ? int.Parse(w[1]) : 1);
                break;
            case "key":
                // Key names ignore case, and any word other than "down" counts as up; the
                // following Step lets the game read the change.
                Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[2] == "down");
                Engine.Step();
                break;
            case "mouse":
                Engine.SetMouseButton(0, w[1] == "down", new Vector3(Num(w[2]), Num(w[3]), 0f));
                Engine.Step();
                break;
            case "click":
                // The words are joined again with single spaces, so paths such as "Button - OK"
                // survive the split.
                string path = string.Join(" ", w, 1, w.Length - 1);
                if (!Scenes.Click(path)) Console.WriteLine("no active object at " + path);
                break;
            case "state":
                // This does nothing because Main prints the state after every command.
                break;
            case "quit":
                if (!Scenes.Quit()) Console.WriteLine("the game did not quit");
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }
}
