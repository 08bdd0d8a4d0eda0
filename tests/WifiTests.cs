/*
 * Runs this process as the host menu for local wifi play and starts other runs of Example.dll as
 * clients, each with its own temp data folder. Clients get tap commands on stdin, and the view
 * lines they print on stdout are collected, with "+ " lines for what appears and "- " for what
 * goes away. Host steps use Tap and RunUntil here, while client steps wait through Saw. Announce
 * sends a raw UDP message to port 25001 on loopback, which makes an entry appear in a lobby.
 * Dispose kills the clients and disconnects the host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// Local wifi co-op: this process runs one menu, other runs of the example play against it.
public class WifiTests : SceneTest, IDisposable
{
    List<Peer> peers = new List<Peer>();

    public WifiTests()
    {
        // The host name the clients show in the host list and on the "Server:" line.
        SystemInfo.deviceName = "tablet";
    }

    public void Dispose()
    {
        foreach (Peer peer in peers) peer.Dispose();
        Network.Disconnect();
    }

    // Another run of the example, fed commands and read line by line.
    class Peer : IDisposable
    {
        public Process process;
        public List<string> lines = new List<string>();
        public string name, data;

        public Peer()
        {
            // The temp folder's name doubles as the client's name; the host's connection messages
            // are expected to show it.
            data = Directory.CreateTempSubdirectory().FullName;
            name = Path.GetFileName(data);
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + " MainMenu " + data);
            // Stdin carries commands. Stderr is redirected and drained as well, so a full pipe
            // cannot stall the child.
            start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
            process = Process.Start(start);
            // Attached before BeginOutputReadLine so no line is missed; a null Data marks the end
            // of the stream.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public bool Saw(string line) { lock (lines) return lines.Contains(line); }
        /// <summary>
        /// Each command is preceded by a 0.4 s wait on the client's side.
        /// </summary>
        public void Send(string command) { process.StandardInput.WriteLine("wait 0.4\n" + command); }
        public void Dispose() { if (!process.HasExited) process.Kill(); }
    }

    Peer StartPeer()
    {
        Peer peer = new Peer();
        peers.Add(peer);
        return peer;
    }

    void OpenLobby(Peer peer)
    {
        // 20 s for the first menu, since the client process must start dotnet first.
        RunUntil(() => peer.Saw("+ button buttonLeaderboards"), 20f);
        peer.Send("buttonMultiPlayer");
        RunUntil(() => peer.Saw("+ button buttonJoinGame"));
        peer.Send("buttonJoinGame");
        RunUntil(() => peer.Saw("+ text textSearchingForServers: Searching for servers..."));
    }

    void Join(Peer peer)
    {
        RunUntil(() => peer.Saw("+ button hostsListButtonColliders0"));
        peer.Send("hostsListButtonColliders0");
        RunUntil(() => peer.Saw("+ text SelectPlayerOneTwoText: Server: tablet / Choose Character to Start"));
    }

    void HostDemoGame()
    {
        Load("MainMenu");
        Tap("buttonMultiPlayer");
        Tap("buttonNewGame");
        Tap("boundsArcade");
        Tap("characterBob");
        // Waits until this process is the server and shows the waiting text.
        RunUntil(() => Network.isServer && Shows("text SelectPlayerOneTwoText: Waiting for client to connect"));
    }

    static void Announce(string message)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(message);
        new UdpClient().Send(bytes, bytes.Length, "127.0.0.1", 25001);
    }

    [Fact]
    public void HostAndClientPickTheirCharactersAndLoadTheLevel()
    {
        HostDemoGame();
        Tap("buttonShowServerInfo");
        Assert.Equal("text buttonShowServerInfo/art: IP: 127.0.0.1", TextOf("buttonShowServerInfo/art"));

        Peer client = StartPeer();
        OpenLobby(client);
        // The entry's stats line must match the host's game exactly.
        RunUntil(() => client.Saw("+ text hostsListButtonColliders0/TextStats: Bob / Arcade L9 | EASY | / 0"));
        Assert.True(client.Saw("+ text hostsListButtonColliders0/TextHeader: tablet"));
        Join(client);
        RunUntil(() => Shows("text SelectPlayerOneTwoText: " + client.name + " connected / Waiting For Client To Choose Character"));
        // The host already took Bob, so the client cannot pick him while characterSanta is
        // offered.
        Assert.False(client.Saw("+ button characterBob"));
        Assert.True(client.Saw("+ button characterSanta"));

        client.Send("characterSanta");
        RunUntil(() => heard.Contains("load level GamePlay") && client.Saw("load level GamePlay"));
        // The client's choice is stored on the host as player two's character.
        Assert.Equal(6, EPP.GetInt("PP_Character_P2", -1));
        Assert.True(Utils.ServerStartedDemoLevel);
    }

    [Fact]
    public void TheHostsSurvivalPrefsReachTheClient()
    {
        HostDemoGame();
        Peer client = StartPeer();
        OpenLobby(client);
        Join(client);
        // Survival prefs set on the host after the join, then pushed through MainMenu's
        // networkView.
        EPP.SetFloat("PPS_Health", 1234.5f);
        EPP.SetInt("PPS_WeaponA_P2", 3);
        EPP.SetInt("PPS_Arcade", 1);
        EPP.SetInt("PPS_CurrentWave", 4);
        EPP.SetInt("PPWS_Weapon7", 1);
        Utils.SendPrefsFromServerToClient(Host.SceneObjects.First(go => go.name == "MainMenu").networkView, Utils.PrefsMode.Survival);
        string prefs = Path.Combine(client.data, "playerprefs.json");
        // Waits until the client's prefs file holds PPWS_Weapon24, then reads it once. The host's
        // player-two weapon arrives as the client's own PPS_WeaponA, with "f:" and "i:" tagging
        // the value type.
        RunUntil(() => File.ReadAllText(prefs).Contains("\"PPWS_Weapon24\""));
        string saved = File.ReadAllText(prefs);
        foreach (string pref in new[] { "\"PPS_Health\":\"f:1234.5\"", "\"PPS_WeaponA\":\"i:3\"", "\"PPS_CurrentWave\":\"i:4\"", "\"PPWS_Weapon7\":\"i:1\"", "\"PPS_Character_P2\":\"i:0\"" })
            Assert.Contains(pref, saved);
    }

    [Fact]
    public void TheLobbyDropsAHostThatStopsAnnouncing()
    {
        HostDemoGame();
        Peer client = StartPeer();
        OpenLobby(client);
        RunUntil(() => client.Saw("+ button hostsListButtonColliders0"));
        // The host leaves, so it stops announcing; the client must drop the entry within 0.5 to
        // 2.5 s.
        Tap("characterSelectBackButton");
        Stopwatch clock = Stopwatch.StartNew();
        RunUntil(() => client.Saw("- button hostsListButtonColliders0"));
        Assert.InRange(clock.Elapsed.TotalSeconds, 0.5, 2.5);
    }

    [Fact]
    public void AThirdPlayerFindsTheServerFull()
    {
        HostDemoGame();
        // The host's own announcement text, replayed below so the third client lists this host.
        string announcement = Host.SceneObjects.First(go => go.name == "lanBroadcastService").GetComponent<LanBroadcastService>().strToSend;
        Peer client = StartPeer();
        OpenLobby(client);
        Join(client);

        Peer third = StartPeer();
        OpenLobby(third);
        RunUntil(() => { Announce(announcement); return third.Saw("+ button hostsListButtonColliders0"); });
        third.Send("hostsListButtonColliders0");
        // The third client is told the server is full. The host keeps one connection, its text is
        // unchanged, and the first client is not disconnected.
        RunUntil(() => third.Saw("+ text Text Server Full: Server full, / Maximum 2 players allowed"));
        Run(0.5f);
        Assert.Single(Network.connections);
        Assert.Equal("text SelectPlayerOneTwoText: " + client.name + " connected / Waiting For Client To Choose Character", TextOf("SelectPlayerOneTwoText"));
        Assert.False(client.Saw("+ text Text Server Full: Server Has Disconnected"));
    }

    [Fact]
    public void ALeavingClientOrHostIsToldToTheOther()
    {
        HostDemoGame();
        Peer client = StartPeer();
        OpenLobby(client);
        Join(client);
        // The client leaves; the host shows it disconnected and goes back to waiting, with the
        // server info button.
        client.Send("characterSelectBackButton");
        RunUntil(() => Shows("text SelectPlayerOneTwoText: " + client.name + " disconnected / Waiting for client to connect"));
        Assert.True(Shows("button buttonShowServerInfo"));

        // Clearing the old lines keeps the first join's "+" lines from satisfying Saw.
        lock (client.lines) client.lines.Clear();
        OpenLobby(client);
        Join(client);
        // Now the host leaves; the client is told, then returns to its first menu screen.
        Tap("characterSelectBackButton");
        RunUntil(() => client.Saw("+ text Text Server Full: Server Has Disconnected"));
        RunUntil(() => client.Saw("+ button buttonSinglePlayer"));
    }

    [Fact]
    public void JoiningChecksTheHostsGameAndAnswer()
    {
        Load("MainMenu");
        Tap("buttonMultiPlayer");
        Tap("buttonJoinGame");
        // Without wifi play set up, manual connect stays hidden.
        Assert.False(Shows("button buttonManualConnect"));
        // Two announced games this device may not join, each paired with the purchase message that
        // joining must show.
        string[] lockedGames = { "pad~0~3~0~0~100~61~1~25000~14", "pad~0~1~0~3~100~0~1~25000~14" };
        string[] messages = { Text.PURCHASE_SURVIVAL_MODE_TO_UNLOCK, Text.PURCHASE_STORY_MODE_TO_UNLOCK };
        for (int i = 0; i < 2; i++)
        {
            RunUntil(() => { Announce(lockedGames[i]); return Shows("button hostsListButtonColliders0"); });
            // Scenes.Tap with only 0.1 s of frames, rather than Tap's full second, so the message
            // is checked soon after the tap.
            Scenes.Tap("hostsListButtonColliders0");
            Run(0.1f);
            Assert.Equal("text Text Server Full: " + messages[i].Replace("\n", " / "), TextOf("Text Server Full"));
            // Closes the message and goes back to the join screen for the next case.
            Tap("fullScreenMessageCollider");
            Tap("ArcadeMercenaryBackButton");
            Tap("buttonMultiPlayer");
            Tap("buttonJoinGame");
        }

        // Joining this entry must end in the timeout notice 3.5 to 6 s after the tap.
        RunUntil(() => { Announce("pad~0~1~0~9~0~0~1~1~14"); return Shows("button hostsListButtonColliders0"); });
        Scenes.Tap("hostsListButtonColliders0");
        Stopwatch clock = Stopwatch.StartNew();
        RunUntil(() => TextOf("textNetworkNotifications") == "text textNetworkNotifications: Server connection timed out");
        Assert.InRange(clock.Elapsed.TotalSeconds, 3.5, 6);
        Assert.False(Shows("button buttonManualConnect"));
    }
}
