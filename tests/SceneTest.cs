/*
 * Base class for scene tests. Its constructor clears the static state a previous test may leave:
 * scene objects, the network, the data folder, the proxy, flags and the device model. It then
 * registers the scenes again. Run steps fixed 0.02 s frames with no waiting, while RunUntil also
 * sleeps so sockets, downloads and other processes can move on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Runs a scene of the example the way the program does, with frames stepped back to back.
public abstract class SceneTest
{
    protected List<string> heard = new List<string>();

    protected SceneTest()
    {
        foreach (GameObject go in Host.SceneObjects) UnityEngine.Object.Destroy(go);
        Network.Disconnect();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Environment("http_proxy", null);
        // Every output line (sounds, level loads, quit) is collected in heard.
        Host.output = heard.Add;
        Host.quit = false;
        MainMenu.mustDisconnectFromServer = false;
        Utils.otherNetworkDeviceName = string.Empty;
        SystemInfo.deviceModel = "PC";
        Scenes.Register();
    }

    protected static void Environment(string name, string value) { System.Environment.SetEnvironmentVariable(name, value); }

    protected void Load(string scene)
    {
        Host.LoadScene(scene);
        Run(1f);
    }

    protected static void Run(float seconds)
    {
        // About 50 frames per second asked for; float rounding can add one.
        for (float t = 0; t < seconds; t += 0.02f) Host.Frame(0.02f);
    }

    // Steps frames in real time until the condition holds, for what waits on a socket or a download.
    protected static void RunUntil(System.Func<bool> condition, float seconds = 10f)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            Host.Frame(0.02f);
            System.Threading.Thread.Sleep(20);
        }
        // Fails with "timed out" if the condition still does not hold after the given wall-clock
        // seconds.
        Assert.True(condition(), "timed out");
    }

    protected void Tap(string name)
    {
        // Scenes.Tap returns false for a name not shown; a second of frames follows for the screen
        // to settle.
        Assert.True(Scenes.Tap(name), name + " is not shown");
        Run(1f);
    }

    protected void Press(KeyCode key)
    {
        Host.PressKey(key);
        Run(0.6f);
    }

    protected static bool Shows(string line) { return Scenes.View().Contains(line); }
    /// <summary>
    /// Null when no such text is shown; the colon in the prefix keeps "textA" from matching
    /// "textAB".
    /// </summary>
    protected static string TextOf(string name) { return Scenes.View().FirstOrDefault(l => l.StartsWith("text " + name + ":")); }
}
