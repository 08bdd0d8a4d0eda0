/*
 * Runs the game headless from the command line. It points the data folder and device name at the
 * second argument, registers the scenes and loads the one named first, then runs frames until the
 * host quits or input runs out. A background thread queues trimmed lines from standard input. Each
 * pass of the main loop takes at most one of them, and none while a wait is pending. After every
 * frame the loop prints how the scene view changed, one "+" or "-" line per change.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

// The engine's part: loads a scene, runs frames in real time, and takes one command a line from
// standard input: an object's name to tap it, back, left, right, up, down, enter, or wait SECONDS.
public static class Program
{
    public static int Main(string[] args)
    {
        // Exits with code 2 when there are too few arguments; the device model is the optional
        // third argument.
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: SCENE DATA_DIR [DEVICE_MODEL]   (scenes: LoadAssetBundles, MainMenu, ArenaLevel)");
            return 2;
        }
        // The folder is created before its full path becomes persistentDataPath, so files the game
        // reads and writes there, such as bundle files, have a directory to live in.
        Directory.CreateDirectory(args[1]);
        Application.persistentDataPath = Path.GetFullPath(args[1]);
        // The device name is the data folder's last path component; for example, a folder named
        // phoneA gives the device name phoneA.
        SystemInfo.deviceName = Path.GetFileName(Application.persistentDataPath);
        if (args.Length > 2) SystemInfo.deviceModel = args[2];
        // Registration comes first, so the named scene is among Host.scenes by the time it is
        // loaded.
        Scenes.Register();
        Host.LoadScene(args[0]);

        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        bool endOfInput = false;
        // Reading standard input blocks, so it runs on a background thread that does not keep the
        // process alive. The end-of-input flag is set only after every line has been queued.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line.Trim());
            endOfInput = true;
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        // waitUntil is the clock time before which no further command is taken. lastFrame lets
        // each frame get its real elapsed time.
        double lastFrame = 0, waitUntil = 0;
        HashSet<string> shown = new HashSet<string>();
        Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
        {
            { "back", KeyCode.Escape }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "enter", KeyCode.Return },
        };
        while (!Host.quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            string command;
            // A command is taken only after any wait has passed, and only one per pass, so every
            // command gets at least one frame before the next.
            if (now >= waitUntil && commands.TryDequeue(out command))
            {
                // "wait N" parses N with the invariant culture; "wait 1.5" given at 10 s holds
                // further commands until 11.5 s while frames keep running. A key word presses its
                // mapped key, and any other non-empty text is treated as an object name to tap.
                if (command.StartsWith("wait ")) waitUntil = now + double.Parse(command.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
                else if (keys.ContainsKey(command)) Host.PressKey(keys[command]);
                else if (command != "" && !Scenes.Tap(command)) Console.WriteLine("(nothing named " + command + " to tap)");
            }
            else if (endOfInput && commands.IsEmpty && now >= waitUntil)
            {
                // Stops only when input has ended, the queue is empty and the last wait has run
                // out, so a trailing wait still plays out.
                break;
            }
            // The delta is the real seconds since the previous frame, which includes the 15 ms
            // sleep and the time spent printing.
            Host.Frame((float)(now - lastFrame));
            lastFrame = now;
            List<string> view = Scenes.View();
            // Only changes are printed: lines gone from the view get "-", new ones get "+", and
            // shown then becomes the current view.
            foreach (string gone in shown.Where(line => !view.Contains(line)).ToList()) Console.WriteLine("- " + gone);
            foreach (string line in view.Where(line => !shown.Contains(line))) Console.WriteLine("+ " + line);
            shown = new HashSet<string>(view);
            Thread.Sleep(15);
        }
        // Disconnecting after the loop ends any network session before the process exits.
        Network.Disconnect();
        return 0;
    }
}
