/*
 * Drives the LoadAssetBundles scene against a local Python web server that it reaches through the
 * http_proxy variable. It checks that missing bundles are fetched and saved byte for byte, that
 * bundles already on disk let the menu open at once, and that a refused or stalled connection
 * leads to the Retry and Later buttons. It also checks that a bundle of the wrong size is not
 * saved. Each test instance picks its own free loopback port in a field initializer, and the
 * constructor points the proxy at it before any scene runs. The last test checks that a level
 * shows a bundle's texture only when that bundle is on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The start-up download scene, against the web server replacement, and the level's bundle textures.
public class DownloadTests : SceneTest, IDisposable
{
    /// <summary>
    /// Folder of files the server hands out; tests compare what the scene saved against the copies
    /// here.
    /// </summary>
    static readonly string Www = Path.Combine(FindRepo(), "stubs", "www");
    Process server;
    /// <summary>
    /// Picked when the instance is built, before the constructor body runs, so the constructor can
    /// already use it; xUnit builds one instance per test, so each test has its own port.
    /// </summary>
    int port = FreePort();

    public DownloadTests()
    {
        // The SceneTest base constructor runs first and clears http_proxy, so this setting is the
        // one that holds. Until StartServer runs, nothing listens on this port, and the
        // unreachable-server test relies on that.
        Environment("http_proxy", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        // Null in every test that never calls StartServer.
        if (server != null) server.Kill();
        // ABundleOfTheWrongSizeIsNotSaved changes this static entry, so it is set to 1600 after
        // each test.
        BundleLoader.assetBundleSizes[0] = 1600;
    }

    /// <summary>
    /// Walks up from the test binaries' folder to the first folder holding "stubs". If none exists,
    /// dir turns null at the root and Path.Combine throws.
    /// </summary>
    static string FindRepo()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    static int FreePort()
    {
        // Port 0 lets the OS choose an unused port. The listener stops at once so the server or
        // proxy can bind the port, though nothing reserves it in between.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int free = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return free;
    }

    void StartServer()
    {
        server = Process.Start(new ProcessStartInfo("python3", Path.Combine(FindRepo(), "stubs", "webserver.py") + " " + port));
        // Keeps stepping frames until a TCP connect succeeds, so no scene starts before the Python
        // process listens. Each refused connect throws SocketException and counts as not ready.
        RunUntil(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
    }

    /// <summary>
    /// Where the scene stores a bundle: persistentDataPath is a fresh temp folder for every test,
    /// set in SceneTest.
    /// </summary>
    static string Saved(string bundle) { return Path.Combine(Application.persistentDataPath, bundle + ".assetbundle"); }

    [Fact]
    public void MissingBundlesAreDownloadedAndTheMenuPlaysItsTheme()
    {
        StartServer();
        HashSet<string> seen = new HashSet<string>();
        Host.LoadScene("LoadAssetBundles");
        // The progress text changes from frame to frame, so every value seen on each pass is
        // collected (null when no text is shown) and checked afterwards.
        RunUntil(() => { seen.Add(TextOf("TextDownloading")); return Host.loadedLevel == "MainMenu"; });
        Assert.Contains("text TextDownloading: Downloading VoiceFX: 0%", seen);
        Assert.Contains("text TextDownloading: Downloading TexArenaGround: 66%", seen);
        // Every bundle in assetBundleNames must end up identical to the server's copy.
        foreach (string bundle in BundleLoader.assetBundleNames)
            Assert.Equal(File.ReadAllBytes(Path.Combine(Www, "bundles", bundle + ".assetbundle")), File.ReadAllBytes(Saved(bundle)));
        // The first line of the Music bundle is the theme name that the menu's "music" output line
        // must carry.
        string theme = File.ReadAllLines(Path.Combine(Www, "bundles", "Music.assetbundle"))[0];
        RunUntil(() => heard.Contains("music " + theme));
        // The downloaded wifi help text must end up in prefs under PP_TextAboutWifi.
        string aboutWifi = File.ReadAllText(Path.Combine(Www, "joining_info_android.txt"));
        RunUntil(() => EPP.GetString("PP_TextAboutWifi", "") == aboutWifi);
    }

    [Fact]
    public void WithAllBundlesTheMenuOpensAtOnce()
    {
        // With every server bundle already on disk, no server is started, yet 0.4 s of frames must
        // be enough to reach MainMenu.
        foreach (string file in Directory.GetFiles(Path.Combine(Www, "bundles"))) File.Copy(file, Path.Combine(Application.persistentDataPath, Path.GetFileName(file)));
        Host.LoadScene("LoadAssetBundles");
        Run(0.4f);
        Assert.Equal("MainMenu", Host.loadedLevel);
    }

    [Fact]
    public void AnUnreachableServerOffersRetryAndLater()
    {
        Host.LoadScene("LoadAssetBundles");
        RunUntil(() => Shows("button ButtonRetry"));
        // The expected text depends on whether the machine has a network connection at all; the
        // view shows newlines as " / ".
        string message = Utils.NetConnectionAvailable() ? Text.INTERNET_ERROR_DOWNLOADING : Text.INTERNET_NOT_REACHABLE_TO_DOWNLOAD;
        Assert.Equal("text TextMessage: " + message.Replace("\n", " / "), TextOf("TextMessage"));
        StartServer();
        Tap("ButtonRetry");
        RunUntil(() => Host.loadedLevel == "MainMenu");
        Assert.True(File.Exists(Saved("TexArenaGround")));

        // A new empty data folder hides the bundles saved above, and a second free port gives a
        // proxy with nothing behind it.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Environment("http_proxy", "http://127.0.0.1:" + FreePort());
        Host.LoadScene("LoadAssetBundles");
        RunUntil(() => Shows("button ButtonLater"));
        Tap("ButtonLater");
        Assert.True(Host.quit);
    }

    [Fact]
    public void ABundleOfTheWrongSizeIsNotSaved()
    {
        StartServer();
        // One byte over the expected size makes the first bundle (VoiceFX) fail its size check.
        // The scene must still reach MainMenu and save the other bundles.
        BundleLoader.assetBundleSizes[0] = 1601;
        Host.LoadScene("LoadAssetBundles");
        RunUntil(() => Host.loadedLevel == "MainMenu");
        Assert.False(File.Exists(Saved("VoiceFX")));
        Assert.True(File.Exists(Saved("Music")));
    }

    [Fact]
    public void AStalledDownloadStopsAtTheErrorScreen()
    {
        // A proxy that answers the bundle folder's address, then holds the first bundle back.
        TcpListener proxy = new TcpListener(IPAddress.Loopback, port);
        // Binds the port that http_proxy names, so the scene's requests reach this listener
        // instead of the Python server.
        proxy.Start();
        List<TcpClient> held = new List<TcpClient>();
        new Thread(() =>
        {
            // The loop ends only when proxy.Stop makes AcceptTcpClient throw, which the catch
            // below swallows.
            try
            {
                while (true)
                {
                    TcpClient client = proxy.AcceptTcpClient();
                    string request = new StreamReader(client.GetStream()).ReadLine();
                    if (request.Contains("link_info_lite"))
                    {
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nhttp://");
                        client.GetStream().Write(answer);
                        client.Close();
                    }
                    else lock (held) held.Add(client);
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();

        Host.LoadScene("LoadAssetBundles");
        RunUntil(() => { lock (held) return held.Count > 0; });
        // Run steps frames without sleeping, so these are 6 s of game time with the request still
        // unanswered.
        Run(6f);
        Assert.True(Shows("button ButtonRetry"));
        byte[] bundle = File.ReadAllBytes(Path.Combine(Www, "bundles", "VoiceFX.assetbundle"));
        lock (held)
        {
            // A late, complete answer to the held request. After the error screen it must neither
            // be saved nor move the scene on.
            held[0].GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + bundle.Length + "\r\n\r\n"));
            held[0].GetStream().Write(bundle);
        }
        // Real time for the bytes to arrive before frames run again.
        Thread.Sleep(300);
        Run(1f);
        proxy.Stop();
        Assert.False(File.Exists(Saved("VoiceFX")));
        Assert.Equal("LoadAssetBundles", Host.loadedLevel);
    }

    [Fact]
    public void TheLevelShowsTheBundleTextureAndUnloadsItOnLeaving()
    {
        // Without the bundle on disk the ground shows BlackPixel.
        Host.LoadScene("ArenaLevel");
        Run(0.5f);
        Assert.True(Shows("picture ArenaGround: BlackPixel queue 3000"));

        File.Copy(Path.Combine(Www, "bundles", "TexArenaGround.assetbundle"), Saved("TexArenaGround"));
        Host.LoadScene("ArenaLevel");
        RunUntil(() => Shows("picture ArenaGround: TexArenaGround queue 3000"));
        // Asserted with no frames stepped in between, so the unload must happen within the level
        // change itself.
        Utils.LoadApplicationLevel("MainMenu");
        Assert.Contains("bundle TexArenaGround unloaded", heard);
    }
}
